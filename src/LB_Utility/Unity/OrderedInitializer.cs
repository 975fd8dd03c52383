using System;

namespace LB_Utility.Unity
{
	/// <summary>
	/// Lets code wait until T has initialized: listeners run once, at once if T is already initialized.
	/// </summary>
	public static class OrderedInitializer<T>
	{
		private static bool s_bInitialized;
		private static Action s_onInitialized;

		public static void AddInitializedListener(Action _onInitialized)
		{
			if(s_bInitialized)
			{
				_onInitialized?.Invoke();
			}
			else
			{
				s_onInitialized += _onInitialized;
			}
		}

		/// <summary>
		/// Called by T once it has initialized.
		/// </summary>
		public static void SetInitialized()
		{
			s_bInitialized = true;
			Action onInitialized = s_onInitialized;
			s_onInitialized = null;
			onInitialized?.Invoke();
		}

		/// <summary>
		/// Called by T when it goes away, so later listeners wait for the next one.
		/// </summary>
		public static void ResetInitialized()
		{
			s_bInitialized = false;
			s_onInitialized = null;
		}
	}
}
