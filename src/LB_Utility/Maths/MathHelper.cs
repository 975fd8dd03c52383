namespace LB_Utility.Maths
{
	public static class MathHelper
	{
		/// <summary>
		/// Moves a zero-based index by _iDelta and wraps it into [0, _iCount): with 3 the index goes 0, 1, 2, 0.
		/// </summary>
		public static void ModifyZeroBasedIndex(ref int _iIndex, int _iDelta, int _iCount)
		{
			_iIndex = ((_iIndex + _iDelta) % _iCount + _iCount) % _iCount;
		}
	}
}
