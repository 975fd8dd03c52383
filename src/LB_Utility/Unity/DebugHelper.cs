using UnityEngine;

namespace LB_Utility.Unity
{
	public enum LogPrefix
	{
		Default_Monologue,
		Dialogue,
	}

	public static class DebugHelper
	{
		/// <summary>
		/// Logs the message behind its prefix, so the log can be filtered by system.
		/// </summary>
		public static void Log(string _strMessage, LogPrefix _ePrefix, Object _context = null)
		{
			Debug.Log($"[{_ePrefix}] {_strMessage}", _context);
		}
	}
}
