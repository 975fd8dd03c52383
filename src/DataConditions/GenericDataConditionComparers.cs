namespace ELLEDEX.DataConditions.GenericDataConditionComparers
{
	public enum HasComparer
	{
		has,
		hasNot,
	}

	public enum IsComparer
	{
		is_,
		isNot,
	}

	/// <summary>
	/// Value type of conditions that compare against no value.
	/// </summary>
	public enum VoidComparer
	{
	}
}
