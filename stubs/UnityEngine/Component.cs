// Plain stand-in of the Unity engine's components and scripting types: not the real engine.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public bool TryGetComponent<T>(out T _component)
		{
			return gameObject.TryGetComponent(out _component);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObject.GetComponentsInChildren<T>();
		}
	}

	public class Behaviour : Component
	{
		private bool m_bEnabled = true;

		public bool enabled
		{
			get => m_bEnabled;
			set
			{
				if(m_bEnabled == value)
					return;

				m_bEnabled = value;
				Host.OnEnabledChanged(this);
			}
		}
	}

	/// <summary>
	/// Script base. Its messages (Awake, OnEnable, Start, OnDisable, OnDestroy, ...) are called by <see cref="Host" />.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken;
		internal bool m_bOnEnableSent;
		internal bool m_bStartPending;
		internal bool m_bStarted;

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			return Host.StartCoroutine(this, _routine);
		}

		public void StopCoroutine(IEnumerator _routine)
		{
			Host.StopCoroutines(this, _routine);
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal float m_fWaitSeconds;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_fSeconds;

		public WaitForSeconds(float _fSeconds)
		{
			m_fSeconds = _fSeconds;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	#region Attributes

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeReference : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		/// <summary>
		/// This stub drops the text, unlike Unity, whose attribute keeps it in a tooltip field.
		/// </summary>
		public TooltipAttribute(string _strTooltip) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MinAttribute : Attribute
	{
		/// <summary>
		/// The minimum is dropped here, unlike Unity, whose attribute keeps it in a min field.
		/// </summary>
		public MinAttribute(float _fMin) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public RequireComponent(Type _type) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	#endregion
}
