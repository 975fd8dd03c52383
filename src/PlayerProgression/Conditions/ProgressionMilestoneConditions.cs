/*
 * Lets progression conditions run without a real target: each check gets an empty mock object, and
 * the condition list passes one shared instance of it through its wrappers, so callers need no
 * target.
 */
using System;
using ELLEDEX.DataConditions;

namespace ELLEDEX.PlayerProgression.Conditions
{
	/// <summary>
	/// Check target of progression conditions: progression is global, so the target carries nothing.
	/// </summary>
	public class PlayerProgressionConditionMockClass
	{
	}

	public interface IProgressionMilestoneDataCondition : IDataCondition<PlayerProgressionConditionMockClass>
	{
	}

	[Serializable]
	public abstract class ProgressionMilestoneDataConditionBase<TComparer, TValue> : GenericDataConditionBase<TComparer, TValue, PlayerProgressionConditionMockClass>, IProgressionMilestoneDataCondition
	{
	}

	/// <summary>
	/// Met when every element of the compared collection passes <see cref="bCheckCollectionElement" />.
	/// </summary>
	[Serializable]
	public abstract class ProgressionCollectionConditionBase<TComparer, TElement> : ProgressionMilestoneDataConditionBase<TComparer, TElement[]>
	{
		protected sealed override bool bGetConditionMetStateInternal(PlayerProgressionConditionMockClass _checkTarget, PlayerProgressionConditionMockClass _checkSource = null)
		{
			// A null array counts as met, and so does an empty one, as TrueForAll is true with no
			// elements; with two elements where the first fails, it stops there and returns false.
			return m_eTCompareValue == null || Array.TrueForAll(m_eTCompareValue, bCheckCollectionElement);
		}

		/// <summary>
		/// Called once per element, in order, until one returns false.
		/// </summary>
		protected abstract bool bCheckCollectionElement(TElement _checkValue);
	}

	[Serializable]
	public class ProgressionMilestoneDataConditionList : GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass>
	{
		/// <summary>
		/// Shared by the checks of every list; the mock holds no state, so one instance serves all.
		/// </summary>
		public static readonly PlayerProgressionConditionMockClass s_mockCheckTarget = new PlayerProgressionConditionMockClass();

		public ProgressionMilestoneDataConditionList() { }

		public ProgressionMilestoneDataConditionList(bool _bAllConditionsMustBeMet) : base(_bAllConditionsMustBeMet) { }

		public bool bCheckProgressionConditions()
		{
			return bCheckConditions(s_mockCheckTarget);
		}

		public bool bInitializeConditionsEventBased(EventBasedConditionsChangedEvent _onConditionsChanged)
		{
			return bInitializeConditionsEventBased(s_mockCheckTarget, _onConditionsChanged);
		}
	}
}
