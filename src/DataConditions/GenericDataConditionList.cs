using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX.DataConditions
{
	/// <summary>
	/// Conditions checked together against one target: all of them must hold, or any one of them.
	/// </summary>
	[Serializable]
	public class GenericDataConditionList<TCondition, TTarget> : IDisposable where TCondition : IDataCondition<TTarget> where TTarget : class
	{
		public delegate void EventBasedConditionsChangedEvent(GenericDataConditionList<TCondition, TTarget> _conditionList, bool _bConditionsMet);

		[SerializeField] private bool m_bAllConditionsMustBeMet = true;
		[SerializeReference] private List<TCondition> m_liConditions = new List<TCondition>();

		private TTarget m_eventBasedCheckTarget;
		private EventBasedConditionsChangedEvent m_onEventBasedConditionsChanged;
		private bool m_bEventBasedConditionsMet;

		/// <summary>
		/// True while the list is initialized event based, holding listeners on its conditions.
		/// </summary>
		public bool bInitialized { get; private set; }

		public GenericDataConditionList() { }

		public GenericDataConditionList(bool _bAllConditionsMustBeMet)
		{
			m_bAllConditionsMustBeMet = _bAllConditionsMustBeMet;
		}

		/// <summary>
		/// An empty list holds when all conditions must be met, and not when any one must.
		/// </summary>
		public bool bCheckConditions(TTarget _checkTarget)
		{
			for(int i = 0; i < m_liConditions.Count; i++)
			{
				if(m_liConditions[i].bGetConditionMetState(_checkTarget) != m_bAllConditionsMustBeMet)
				{
					return !m_bAllConditionsMustBeMet;
				}
			}
			return m_bAllConditionsMustBeMet;
		}

		/// <summary>
		/// Starts the conditions' listeners and returns whether the list holds now; the callback is called each time
		/// that changes, until the list is disabled.
		/// </summary>
		public bool bInitializeConditionsEventBased(TTarget _checkTarget, EventBasedConditionsChangedEvent _onConditionsChanged)
		{
			m_eventBasedCheckTarget = _checkTarget;
			m_onEventBasedConditionsChanged = _onConditionsChanged;
			bInitialized = true;
			for(int i = 0; i < m_liConditions.Count; i++)
			{
				m_liConditions[i].StartEventBasedConditionStateChange(_checkTarget, OnConditionMetStateChanged);
			}
			m_bEventBasedConditionsMet = bCheckConditions(_checkTarget);
			return m_bEventBasedConditionsMet;
		}

		private void OnConditionMetStateChanged()
		{
			bool bConditionsMet = bCheckConditions(m_eventBasedCheckTarget);
			if(bConditionsMet == m_bEventBasedConditionsMet)
				return;

			m_bEventBasedConditionsMet = bConditionsMet;
			m_onEventBasedConditionsChanged?.Invoke(this, bConditionsMet);
		}

		public void DisableEventBasedConditionStateChange()
		{
			for(int i = 0; i < m_liConditions.Count; i++)
			{
				m_liConditions[i].StopEventBasedConditionStateChange();
			}
			m_onEventBasedConditionsChanged = null;
			m_eventBasedCheckTarget = null;
			bInitialized = false;
		}

		public void Dispose()
		{
			DisableEventBasedConditionStateChange();
		}
	}
}
