using LB_Utility.Unity;
using UnityEngine;

namespace ELLEDEX
{
	/// <summary>
	/// Component of the core scene. Once it has started, code waiting on OrderedInitializer&lt;CoreSceneInitializer&gt;
	/// runs.
	/// </summary>
	public class CoreSceneInitializer : MonoBehaviour
	{
		private void Start()
		{
			OrderedInitializer<CoreSceneInitializer>.SetInitialized();
		}

		private void OnDestroy()
		{
			OrderedInitializer<CoreSceneInitializer>.ResetInitialized();
		}
	}
}
