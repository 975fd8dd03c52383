/*
 * Shows or hides an interactable indicator for a dialogue speaker, depending on whether the
 * speaker has first-encounter dialogues or, when the flag is set, any dialogue. While enabled it
 * listens to the speaker's change events and the dialogue handler's static events, hides the
 * indicator when a dialogue starts and re-reads the speaker's state when a sequence ends.
 */
using LB_Utility.Unity;
using ELLEDEX.Entities;
using ELLEDEX.Interactables;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	public class DialogueSpeakerHighlight : MonoBehaviour
	{
		[SerializeField] private DialogueSpeaker m_dialogueSpeaker;
		[SerializeField, Tooltip("If true, highlight is enabled while the Dialogue Speaker has any kind of Dialogue, not just First Encounter Dialogues.")]
		private bool m_bHighlightForAnyDialogue;
		[SerializeField] private InteractableIndicator m_interactableIndicator;

		#region MonoBehaviour
		/// <summary>
		/// Ties the indicator to the DialogueSpeakerInteractable on the referenced speaker's
		/// GameObject.
		/// </summary>
		private void Awake()
		{
			m_interactableIndicator?.SetInteractable(m_dialogueSpeaker.GetComponent<DialogueSpeakerInteractable>());
		}

		/// <summary>
		/// Unsubscribing picks its event from the current flag value, so m_bHighlightForAnyDialogue
		/// must not change while enabled, or the event joined in OnEnable is left subscribed.
		/// </summary>
		private void OnDisable()
		{
			if(m_bHighlightForAnyDialogue)
			{
				m_dialogueSpeaker.OnHasAnyDialogueChanged -= OnHasAnyDialogueChanged;
			}
			else
			{
				m_dialogueSpeaker.OnHasFirstEncounterDialogueChanged -= OnHasFirstEncounterDialogueChanged;
			}

			DialogueHandler.OnDialogueTransitionStarted -= OnDialogueTransitionStarted;
			DialogueHandler.OnDialogueSequenceFinished -= OnDialogueFinished;
		}

		private void OnEnable()
		{
			if(m_bHighlightForAnyDialogue)
			{
				m_dialogueSpeaker.OnHasAnyDialogueChanged += OnHasAnyDialogueChanged;
			}
			else
			{
				m_dialogueSpeaker.OnHasFirstEncounterDialogueChanged += OnHasFirstEncounterDialogueChanged;
			}

			DialogueHandler.OnDialogueTransitionStarted += OnDialogueTransitionStarted;
			DialogueHandler.OnDialogueSequenceFinished += OnDialogueFinished;

			// Evaluate state on enable
			if(m_bHighlightForAnyDialogue)
			{
				// No change events arrive while disabled, so the state is read once here; the
				// argument is ignored because every handler re-reads the speaker through
				// bShouldBeHighlighted.
				OnHasAnyDialogueChanged(m_dialogueSpeaker.bHasAnyDialogue);
			}
			else
			{
				OnHasFirstEncounterDialogueChanged(m_dialogueSpeaker.bHasFirstEncounterDialogue);
			}
		}
		#endregion

		private void OnHasAnyDialogueChanged(bool _bAnyDialogue)
		{
			UpdateHighlightedState();
		}

		private void OnHasFirstEncounterDialogueChanged(bool _bHasFirstEncounterDialogue)
		{
			UpdateHighlightedState();
		}

		/// <summary>
		/// Hides the indicator for the whole dialogue; OnDialogueFinished restores it from the
		/// speaker's state.
		/// </summary>
		private void OnDialogueTransitionStarted()
		{
			m_interactableIndicator?.SetTargetActiveState(false);
		}

		private void OnDialogueFinished(DialogueSequenceData _dialogueSequenceData)
		{
			UpdateHighlightedState();
		}

		private void UpdateHighlightedState()
		{
			m_interactableIndicator?.SetTargetActiveState(bShouldBeHighlighted());
		}

		private bool bShouldBeHighlighted()
		{
			return m_bHighlightForAnyDialogue ? m_dialogueSpeaker.bHasAnyDialogue : m_dialogueSpeaker.bHasFirstEncounterDialogue;
		}
	}
}
