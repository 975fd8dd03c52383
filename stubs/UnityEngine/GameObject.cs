// Plain stand-in of the Unity engine's GameObject and Transform: not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_liComponents = new List<Component>();
		private bool m_bActiveSelf = true;

		public GameObject(string _strName)
		{
			name = _strName;
			Host.Register(this);
			AddComponent<Transform>();
		}

		public Transform transform => (Transform)m_liComponents[0];
		/// <summary>
		/// Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf => m_bActiveSelf;
		public bool activeInHierarchy => m_bActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool _bValue)
		{
			if(m_bActiveSelf == _bValue)
				return;

			bool bWasActive = activeInHierarchy;
			m_bActiveSelf = _bValue;
			Host.OnActiveInHierarchyChanged(this, bWasActive);
		}

		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			m_liComponents.Add(component);
			Host.InitializeSerializedFields(component, 0);
			Host.OnComponentAdded(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return m_liComponents.OfType<T>().FirstOrDefault();
		}

		public bool TryGetComponent<T>(out T _component)
		{
			_component = GetComponent<T>();
			return _component != null;
		}

		/// <summary>
		/// Components of this object and its descendants that are active in the hierarchy.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> liFound = new List<T>();
			CollectComponentsInChildren(liFound);
			return liFound.ToArray();
		}

		private void CollectComponentsInChildren<T>(List<T> _liFound)
		{
			if(!activeInHierarchy)
				return;

			_liFound.AddRange(m_liComponents.OfType<T>());
			foreach(Transform child in transform.m_liChildren)
			{
				child.gameObject.CollectComponentsInChildren(_liFound);
			}
		}

		/// <summary>
		/// Calls the named message on every component of this object that has it, as the physics engine does for
		/// OnTriggerEnter and OnTriggerExit.
		/// </summary>
		public void SendMessage(string _strMessage, object _value)
		{
			foreach(Component component in m_liComponents.ToArray())
			{
				Host.CallMessage(component, _strMessage, _value);
			}
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> m_liChildren = new List<Transform>();
		private Transform m_parent;

		public Vector3 position { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Transform parent => m_parent;

		/// <summary>
		/// The flag is ignored here and position never changes, unlike Unity, where false keeps the
		/// local position so the world position moves.
		/// </summary>
		public void SetParent(Transform _parent, bool _bWorldPositionStays)
		{
			bool bWasActive = gameObject.activeInHierarchy;
			m_parent?.m_liChildren.Remove(this);
			m_parent = _parent;
			m_parent?.m_liChildren.Add(this);
			Host.OnActiveInHierarchyChanged(gameObject, bWasActive);
		}
	}
}
