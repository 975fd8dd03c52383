using UnityEngine;

namespace LB_Utility.Singletons
{
	/// <summary>
	/// Single scene instance of T, created on its own GameObject on first access and again once destroyed.
	/// </summary>
	public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if(s_instance == null)
				{
					s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return s_instance;
			}
		}
	}
}
