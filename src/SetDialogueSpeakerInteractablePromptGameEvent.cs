/*
 * Game event that, when activated, replaces the interaction prompt on a
 * DialogueSpeakerInteractable with the localized string set in the inspector.
 */
using System;
using ELLEDEX.DialogueSystem;
using ELLEDEX.GenericGameEvents;
using ELLEDEX.Interactables;
using ELLEDEX.Loca;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Sets the interaction prompt of a <see cref="DialogueSpeakerInteractable" />.
	/// </summary>
	[Serializable]
	public class SetDialogueSpeakerInteractablePromptGameEvent : GenericGameEventBase
	{
		#region Fields (inspector)

		/// <summary>
		/// Target whose prompt changes. It is used without a null check, so it must be assigned.
		/// </summary>
		[SerializeField] private DialogueSpeakerInteractable	m_dialogueSpeakerInteractable;
		[SerializeField] private CustomLocalizedString			m_interactionPrompt;

		#endregion // Fields (inspector)

		/************************************************************************************************************************/

		#region Gameloop

		/// <inheritdoc />
		public override void OnActivation(GameObject _goInteractor, GameObject _goEventOwner = null)
		{
			// Passes the string object itself, not its text, so the prompt can resolve the text
			// for the current locale.
			m_dialogueSpeakerInteractable.UpdateInteractionPromp(m_interactionPrompt);
		}

		#endregion // Gameloop

		/************************************************************************************************************************/
	}
}
