namespace LB_Utility.Unity
{
	/// <summary>
	/// An asset that carries its own GUID, the key under which save data records it.
	/// </summary>
	public interface IAssetGuidProvider
	{
		string strGuid { get; set; }
	}
}
