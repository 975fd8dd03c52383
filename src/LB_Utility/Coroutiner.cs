using LB_Utility.Singletons;

namespace LB_Utility
{
	/// <summary>
	/// Runs coroutines for static code, which has no MonoBehaviour of its own.
	/// </summary>
	public class Coroutiner : MonoBehaviourSingleton<Coroutiner>
	{
	}
}
