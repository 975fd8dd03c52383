/*
 * Game event that records a first-encounter dialogue as seen in the progression save data,
 * identified by the referenced asset's GUID.
 */
using ELLEDEX.GenericGameEvents;
using ELLEDEX.PlayerProgression;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Marks a specific first encounter dialogue as seen for the progression save data.
	/// </summary>
	public class MarkDialogueAsSeenGameEvent : GenericGameEventBase
	{
		#region Fields (inspector)

		[SerializeField] private DialogueAssetReference m_dialogueReference;

		#endregion // Fields (inspector)

		/************************************************************************************************************************/

		#region Gameloop

		/// <inheritdoc />
		public override void OnActivation(GameObject _goInteractor, GameObject _goEventOwner = null)
		{
			// A missing reference or an invalid runtime key ends the event quietly, with nothing
			// saved.
			if(m_dialogueReference == null || m_dialogueReference.RuntimeKeyIsValid() == false)
				return;

			// The save entry is keyed by the asset GUID, so no dialogue asset has to be loaded to
			// mark it.
			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(m_dialogueReference.AssetGUID);
		}

		#endregion // Gameloop

		/************************************************************************************************************************/

	}
}
