using System;
using UnityEngine;

namespace ELLEDEX.DataConditions
{
	/// <summary>
	/// A condition of a <see cref="GenericDataConditionList{TCondition, TTarget}" />, checked against a target.
	/// </summary>
	public interface IDataCondition<TTarget> where TTarget : class
	{
		bool bGetConditionMetState(TTarget _checkTarget, TTarget _checkSource = null);
		void StartEventBasedConditionStateChange(TTarget _eventListenerTarget, Action _onConditionMetStateChanged);
		void StopEventBasedConditionStateChange();
	}

	/// <summary>
	/// Compares m_eTCompareValue by m_eTComparer. While event based, its listeners report changes of what it watches.
	/// </summary>
	[Serializable]
	public abstract class GenericDataConditionBase<TComparer, TValue, TTarget> : IDataCondition<TTarget> where TTarget : class
	{
		[SerializeField] protected TComparer m_eTComparer;
		[SerializeField] protected TValue m_eTCompareValue;

		private Action m_onConditionMetStateChanged;

		/// <summary>
		/// Whether the event listeners watch the list's target; such a condition can't listen without one.
		/// </summary>
		protected virtual bool bNeedsEventListenerTarget => true;

		public bool bGetConditionMetState(TTarget _checkTarget, TTarget _checkSource = null)
		{
			return bGetConditionMetStateInternal(_checkTarget, _checkSource);
		}

		protected abstract bool bGetConditionMetStateInternal(TTarget _checkTarget, TTarget _checkSource = null);

		public void StartEventBasedConditionStateChange(TTarget _eventListenerTarget, Action _onConditionMetStateChanged)
		{
			if(bNeedsEventListenerTarget && _eventListenerTarget == null)
			{
				Debug.LogError($"{GetType().Name} needs an event listener target.");
				return;
			}

			m_onConditionMetStateChanged = _onConditionMetStateChanged;
			StartEventListener();
		}

		public void StopEventBasedConditionStateChange()
		{
			// Only a started condition has listeners to remove.
			if(m_onConditionMetStateChanged == null)
				return;

			StopEventListener();
			m_onConditionMetStateChanged = null;
		}

		protected abstract void StartEventListener();
		protected abstract void StopEventListener();

		/// <summary>
		/// Called by the listeners when what the condition watches has changed.
		/// </summary>
		protected void UpdateEventBasedConditionMetState()
		{
			m_onConditionMetStateChanged?.Invoke();
		}
	}
}
