/*
 * Game event that, when activated, hands an inspector-assigned speaker state asset to a
 * DialogueSpeaker to load.
 */
using ELLEDEX.GenericGameEvents;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Loads a speaker state into a <see cref="DialogueSpeaker" />.
	/// </summary>
	public class SetDialogueSpeakerStateGameEvent : GenericGameEventBase
	{
		#region Fields (inspector)

		[SerializeField] private DialogueSpeaker			m_dialogueSpeaker;
		[SerializeField] private DialogueSpeakerState_SO	m_speakerStateSO;

		#endregion // Fields (inspector)

		/************************************************************************************************************************/

		#region Gameloop

		/// <inheritdoc />
		public override void OnActivation(GameObject _goInteractor, GameObject _goEventOwner = null)
		{
			// An unassigned speaker ends the event silently; the state asset itself is passed on
			// even when it is null.
			if(m_dialogueSpeaker == null)
				return;

			m_dialogueSpeaker.LoadSpeakerStateExternal(m_speakerStateSO);
		}

		#endregion // Gameloop

		/************************************************************************************************************************/
	}
}
