// Stand-in only: the host's part of the Unity engine (scene loading, messages, frames, coroutines, the serializer's
// defaults and field setter). It is not the real engine; it calls the scripts as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		private const BindingFlags c_eFieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly List<GameObject> s_liGameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_liPendingStarts = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_liCoroutines = new List<Coroutine>();
		private static bool s_bLoadingScene;

		#region Host API

		/// <summary>
		/// Objects built inside the returned scope get no messages until it is disposed, so serialized fields can be set
		/// first; then every active script gets Awake and OnEnable, and Start on the next frame, as on a scene load.
		/// </summary>
		public static IDisposable LoadScene()
		{
			s_bLoadingScene = true;
			return new SceneLoad(s_liGameObjects.Count);
		}

		/// <summary>
		/// Runs one frame: pending Starts, then coroutines (null waits a frame, WaitForSeconds waits that time).
		/// </summary>
		public static void RunFrame(float _fDeltaTime)
		{
			Time.deltaTime = _fDeltaTime;
			while(s_liPendingStarts.Count > 0)
			{
				MonoBehaviour script = s_liPendingStarts[0];
				s_liPendingStarts.RemoveAt(0);
				script.m_bStartPending = false;
				if(script != null && script.enabled && script.gameObject.activeInHierarchy)
				{
					script.m_bStarted = true;
					CallMessage(script, "Start");
				}
			}

			foreach(Coroutine coroutine in s_liCoroutines.ToArray())
			{
				if(!s_liCoroutines.Contains(coroutine))
					continue;

				coroutine.m_fWaitSeconds -= _fDeltaTime;
				if(coroutine.m_fWaitSeconds <= 0f)
				{
					Step(coroutine);
				}
			}
		}

		/// <summary>
		/// Sets a serialized field by name, as the scene and asset loader would.
		/// </summary>
		public static void SetField(object _target, string _strField, object _value)
		{
			for(Type type = _target.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(_strField, c_eFieldFlags);
				if(field != null)
				{
					field.SetValue(_target, _value);
					return;
				}
			}
			throw new ArgumentException($"{_target.GetType().Name} has no field {_strField}");
		}

		/// <summary>
		/// Unloads everything: destroys all objects and drops pending Starts and coroutines.
		/// </summary>
		public static void Reset()
		{
			s_bLoadingScene = false;
			foreach(GameObject go in s_liGameObjects.Where(e => e.transform.parent == null).ToArray())
			{
				Object.Destroy(go);
			}
			s_liGameObjects.Clear();
			s_liPendingStarts.Clear();
			s_liCoroutines.Clear();
			Time.deltaTime = 0f;
		}

		#endregion

		#region Messages

		internal static void Register(GameObject _go)
		{
			s_liGameObjects.Add(_go);
		}

		internal static void OnComponentAdded(Component _component)
		{
			if(!s_bLoadingScene && _component is MonoBehaviour script && script.gameObject.activeInHierarchy)
			{
				Activate(script);
			}
		}

		internal static void OnActiveInHierarchyChanged(GameObject _go, bool _bWasActive)
		{
			if(!s_bLoadingScene && _go.activeInHierarchy != _bWasActive)
			{
				ApplyActiveInHierarchy(_go, _go.activeInHierarchy);
			}
		}

		internal static void OnEnabledChanged(Behaviour _behaviour)
		{
			if(s_bLoadingScene || _behaviour is not MonoBehaviour script || !script.m_bAwoken || !script.gameObject.activeInHierarchy)
				return;

			if(script.enabled)
			{
				Activate(script);
			}
			else
			{
				Deactivate(script);
			}
		}

		private static void ApplyActiveInHierarchy(GameObject _go, bool _bActive)
		{
			foreach(MonoBehaviour script in _go.m_liComponents.OfType<MonoBehaviour>().ToArray())
			{
				if(_bActive)
				{
					Activate(script);
				}
				else
				{
					Deactivate(script);
					s_liCoroutines.RemoveAll(e => e.m_owner == script);
				}
			}
			foreach(Transform child in _go.transform.m_liChildren.ToArray())
			{
				if(child.gameObject.activeSelf)
				{
					ApplyActiveInHierarchy(child.gameObject, _bActive);
				}
			}
		}

		/// <summary>
		/// Awake once, then OnEnable if enabled and not yet sent, and Start scheduled for the next frame.
		/// </summary>
		private static void Activate(MonoBehaviour _script)
		{
			if(!_script.m_bAwoken)
			{
				_script.m_bAwoken = true;
				CallMessage(_script, "Awake");
			}
			if(_script.m_bDestroyed || !_script.enabled || _script.m_bOnEnableSent || !_script.gameObject.activeInHierarchy)
				return;

			_script.m_bOnEnableSent = true;
			CallMessage(_script, "OnEnable");
			if(!_script.m_bStarted && !_script.m_bStartPending)
			{
				_script.m_bStartPending = true;
				s_liPendingStarts.Add(_script);
			}
		}

		private static void Deactivate(MonoBehaviour _script)
		{
			if(_script.m_bOnEnableSent)
			{
				_script.m_bOnEnableSent = false;
				CallMessage(_script, "OnDisable");
			}
		}

		/// <summary>
		/// Calls a message found by name on the type or its base types, private ones too; the most derived one wins.
		/// Exceptions are logged, as the engine does, and do not stop the caller.
		/// </summary>
		internal static void CallMessage(object _target, string _strMessage, params object[] _arArgs)
		{
			for(Type type = _target.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				MethodInfo method = type.GetMethods(c_eFieldFlags).FirstOrDefault(e => e.Name == _strMessage && e.GetParameters().Length == _arArgs.Length);
				if(method == null)
					continue;

				try
				{
					method.Invoke(_target, _arArgs);
				}
				catch(TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
				}
				return;
			}
		}

		internal static void Destroy(Object _obj)
		{
			if(_obj == null)
				return;

			if(_obj is GameObject go)
			{
				foreach(Transform child in go.transform.m_liChildren.ToArray())
				{
					Destroy(child.gameObject);
				}
				foreach(Component component in go.m_liComponents.ToArray().Reverse())
				{
					DestroyComponent(component);
				}
				go.transform.parent?.m_liChildren.Remove(go.transform);
				s_liGameObjects.Remove(go);
			}
			else if(_obj is Component component)
			{
				DestroyComponent(component);
				component.gameObject.m_liComponents.Remove(component);
			}
			_obj.m_bDestroyed = true;
		}

		private static void DestroyComponent(Component _component)
		{
			if(_component is MonoBehaviour script)
			{
				Deactivate(script);
				s_liCoroutines.RemoveAll(e => e.m_owner == script);
				if(script.m_bAwoken)
				{
					CallMessage(script, "OnDestroy");
				}
			}
			_component.m_bDestroyed = true;
		}

		#endregion

		#region Coroutines

		/// <summary>
		/// Runs the routine to its first yield now, as the engine does; an inactive object can start none.
		/// </summary>
		internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine)
		{
			if(!_owner.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{_owner.name}' is inactive!");
				return null;
			}

			Coroutine coroutine = new Coroutine { m_owner = _owner, m_routine = _routine };
			s_liCoroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour _owner, IEnumerator _routine)
		{
			s_liCoroutines.RemoveAll(e => e.m_owner == _owner && e.m_routine == _routine);
		}

		private static void Step(Coroutine _coroutine)
		{
			bool bRunning;
			try
			{
				bRunning = _coroutine.m_routine.MoveNext();
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				bRunning = false;
			}

			if(!bRunning)
			{
				s_liCoroutines.Remove(_coroutine);
				return;
			}
			_coroutine.m_fWaitSeconds = _coroutine.m_routine.Current is WaitForSeconds wait ? wait.m_fSeconds : 0f;
		}

		#endregion

		#region Serializer

		/// <summary>
		/// Gives null serialized fields the values the engine's serializer gives a new object: empty strings, arrays and
		/// lists, and new instances of serializable classes (not of engine objects or [SerializeReference] fields).
		/// </summary>
		internal static void InitializeSerializedFields(object _target, int _iDepth)
		{
			if(_iDepth > 7)
				return;

			for(Type type = _target.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				foreach(FieldInfo field in type.GetFields(c_eFieldFlags))
				{
					if(field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.IsDefined(typeof(SerializeReference))))
						continue;

					Type fieldType = field.FieldType;
					object value = field.GetValue(_target);
					if(value == null)
					{
						if(fieldType == typeof(string))
						{
							value = "";
						}
						else if(fieldType.IsArray)
						{
							value = Array.CreateInstance(fieldType.GetElementType(), 0);
						}
						else if(fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
						{
							value = Activator.CreateInstance(fieldType);
						}
						else if(bIsSerializableClass(fieldType) && !field.IsDefined(typeof(SerializeReference)))
						{
							value = Activator.CreateInstance(fieldType, true);
						}
						field.SetValue(_target, value);
					}
					if(value != null && bIsSerializableClass(fieldType))
					{
						InitializeSerializedFields(value, _iDepth + 1);
					}
				}
			}
		}

		private static bool bIsSerializableClass(Type _type)
		{
			return _type.IsClass && !_type.IsAbstract && (_type.Attributes & TypeAttributes.Serializable) != 0 && _type != typeof(string)
				&& !typeof(Object).IsAssignableFrom(_type) && !typeof(Delegate).IsAssignableFrom(_type)
				&& _type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
		}

		#endregion

		private sealed class SceneLoad : IDisposable
		{
			private readonly int m_iFirstGameObject;

			public SceneLoad(int _iFirstGameObject)
			{
				m_iFirstGameObject = _iFirstGameObject;
			}

			public void Dispose()
			{
				s_bLoadingScene = false;
				foreach(GameObject go in s_liGameObjects.Skip(m_iFirstGameObject).ToArray())
				{
					if(go != null && go.activeInHierarchy)
					{
						foreach(MonoBehaviour script in go.m_liComponents.OfType<MonoBehaviour>().ToArray())
						{
							Activate(script);
						}
					}
				}
			}
		}
	}
}
