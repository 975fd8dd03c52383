/*
 * Keeps one shared instance per T, mapping each event type to a chain of wrappers that cast T back
 * to the listener's type; a map from listener to wrapper lets removal find the wrapper it added.
 */
using System;
using System.Collections.Generic;

namespace LB_Utility.Unity.EventManager
{
	/// <summary>
	/// Sends events derived from T to the listeners registered for the event's own type.
	/// </summary>
	public class UnityEventManager<T> where T : class
	{
		public static UnityEventManager<T> Instance { get; } = new UnityEventManager<T>();

		private readonly Dictionary<Type, Action<T>> m_dictListeners = new Dictionary<Type, Action<T>>();
		private readonly Dictionary<Delegate, Action<T>> m_dictListenerWrappers = new Dictionary<Delegate, Action<T>>();

		public void AddListener<TEvent>(Action<TEvent> _listener) where TEvent : T
		{
			Action<T> wrapper = _event => _listener((TEvent)_event);
			m_dictListenerWrappers[_listener] = wrapper;
			// A missing entry gives null, and null plus the wrapper is just the wrapper.
			m_dictListeners[typeof(TEvent)] = m_dictListeners.GetValueOrDefault(typeof(TEvent)) + wrapper;
		}

		public void RemoveListener<TEvent>(Action<TEvent> _listener) where TEvent : T
		{
			if(m_dictListenerWrappers.Remove(_listener, out Action<T> wrapper))
			{
				m_dictListeners[typeof(TEvent)] -= wrapper;
			}
		}

		public void TriggerEvent(T _event)
		{
			// Only listeners of the exact runtime type run, not those registered for its base
			// types.
			m_dictListeners.GetValueOrDefault(_event.GetType())?.Invoke(_event);
		}
	}
}
