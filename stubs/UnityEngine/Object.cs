// Plain stand-in of the Unity engine's Object, ScriptableObject and Debug: not the real engine.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Base of every engine object. A destroyed object compares equal to null and tests false, as in the engine.
	/// </summary>
	public class Object
	{
		internal bool m_bDestroyed;
		private string m_strName;

		public virtual string name { get => m_strName; set => m_strName = value; }

		public static void Destroy(Object _obj)
		{
			Host.Destroy(_obj);
		}

		public static T Instantiate<T>(T _original) where T : Object
		{
			T clone = (T)_original.CloneObject();
			clone.m_strName = _original.name + "(Clone)";
			return clone;
		}

		protected virtual Object CloneObject()
		{
			return (Object)MemberwiseClone();
		}

		public static bool operator ==(Object _a, Object _b)
		{
			bool bANull = _a is null || _a.m_bDestroyed;
			bool bBNull = _b is null || _b.m_bDestroyed;
			return bANull || bBNull ? bANull && bBNull : ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b)
		{
			return !(_a == _b);
		}

		public static implicit operator bool(Object _obj)
		{
			return _obj != null;
		}

		public override bool Equals(object _other)
		{
			return _other is Object other ? this == other : _other is null && m_bDestroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type _type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(_type, true);
			instance.name = _type.Name;
			Host.InitializeSerializedFields(instance, 0);
			return instance;
		}
	}

	/// <summary>
	/// Writes to the console: logs to standard output, errors and exceptions to standard error.
	/// </summary>
	public static class Debug
	{
		public static void Log(object _message, Object _context = null)
		{
			Console.Out.WriteLine(_message);
		}

		public static void LogError(object _message, Object _context = null)
		{
			Console.Error.WriteLine("Error: " + _message);
		}

		public static void LogException(Exception _exception)
		{
			Console.Error.WriteLine("Exception: " + _exception);
		}
	}
}
