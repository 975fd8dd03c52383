/*
 * Fixes the generic data condition's target type to Encounter for encounter conditions.
 */
using System;
using ELLEDEX.DataConditions;

namespace ELLEDEX.Encounter.DataConditions
{
	[Serializable]
	public abstract class EncounterDataConditionBase<TComparer, TValue> : GenericDataConditionBase<TComparer, TValue, Encounter>
	{
	}
}
