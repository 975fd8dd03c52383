using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Shows a started dialogue sequence: the speaker's name and, dialogue by dialogue, its lines, one per continue
	/// press. After the last dialogue it hides and hands the sequence on: to the speaker's shop opener, else to the
	/// finish timeline, else straight to <see cref="DialogueHandler.FinishDialogueSequence" />.
	/// The text components of the real UI are not part of this; what it shows is read from its properties.
	/// </summary>
	public class DialogueUI : MonoBehaviour
	{
		#region Fields

		private DialogueSequenceData m_dialogueSequenceData;
		private int m_iFlowIndex;
		/// <summary>
		/// True while the loop dialogue that a first encounter dialogue continues with is shown.
		/// </summary>
		private bool m_bShowingContinuedLoopDialogue;
		private Dialogue_SO m_activeDialogueSO;

		private readonly List<string> m_liLines = new List<string>();
		private int m_iLineCount;
		private int m_iLineIndex;

		#endregion

		#region Properties

		public bool bIsVisible => m_dialogueSequenceData != null;
		public string strSpeakerName { get; private set; }
		public Dialogue_SO ActiveDialogueSO => m_activeDialogueSO;
		public FontStyles eFontStyles => m_activeDialogueSO != null ? m_activeDialogueSO.eFontStyles : FontStyles.Normal;
		/// <summary>
		/// The line shown, or null while hidden or when the dialogue has no text.
		/// </summary>
		public string strLine => bIsVisible && m_iLineIndex < m_iLineCount ? m_liLines[m_iLineIndex] : null;

		private bool bIsFirstEncounterDialogue => m_dialogueSequenceData.m_bIsFirstEncounter && !m_bShowingContinuedLoopDialogue;

		#endregion

		#region MonoBehaviour

		private void OnEnable()
		{
			DialogueHandler.OnDialogueSequenceStarted += OnDialogueSequenceStarted;
		}

		private void OnDisable()
		{
			DialogueHandler.OnDialogueSequenceStarted -= OnDialogueSequenceStarted;
		}

		#endregion

		private void OnDialogueSequenceStarted(DialogueSequenceData _dialogueSequenceData)
		{
			m_dialogueSequenceData = _dialogueSequenceData;
			m_iFlowIndex = 0;
			m_bShowingContinuedLoopDialogue = false;
			strSpeakerName = _dialogueSequenceData.m_dialogueSpeaker.strSpeakerName;
			ShowDialogue();
		}

		private void ShowDialogue()
		{
			DialogueFlow dialogueFlow = m_dialogueSequenceData.m_liDialogueFlows[m_iFlowIndex];
			m_activeDialogueSO = bIsFirstEncounterDialogue ? dialogueFlow.FirstEncounterDialogueSO : dialogueFlow.LoopDialogueSO;
			m_iLineCount = DialogueLineUtility.iCreateDialogueLinesFromTextNonAlloc(m_activeDialogueSO.DialogueText.strGetLocalizedText(),
				Dialogue_SO.c_iDialogueLineCharacterLimit, m_liLines);
			m_iLineIndex = 0;
		}

		/// <summary>
		/// The player's continue press: shows the next line, or finishes the dialogue after its last line.
		/// </summary>
		public void ContinueDialogue()
		{
			if(!bIsVisible)
				return;

			if(m_iLineIndex + 1 < m_iLineCount)
			{
				m_iLineIndex++;
				return;
			}

			DialogueSpeaker dialogueSpeaker = m_dialogueSequenceData.m_dialogueSpeaker;
			DialogueHandler.FinishDialogue(m_activeDialogueSO, dialogueSpeaker, bIsFirstEncounterDialogue);

			DialogueFlow dialogueFlow = m_dialogueSequenceData.m_liDialogueFlows[m_iFlowIndex];
			if(bIsFirstEncounterDialogue && dialogueFlow.bContinueWithLoopDialogue)
			{
				m_bShowingContinuedLoopDialogue = true;
				ShowDialogue();
				return;
			}

			m_bShowingContinuedLoopDialogue = false;
			m_iFlowIndex++;
			if(m_iFlowIndex < m_dialogueSequenceData.m_liDialogueFlows.Count)
			{
				ShowDialogue();
				return;
			}

			FinishDialogueSequence(dialogueSpeaker);
		}

		/// <summary>
		/// Hides, then lets the speaker's shop opener open its shop, or plays the finish timeline, before the sequence
		/// finishes.
		/// </summary>
		private void FinishDialogueSequence(DialogueSpeaker _dialogueSpeaker)
		{
			DialogueSequenceData dialogueSequenceData = m_dialogueSequenceData;
			m_dialogueSequenceData = null;

			if(_dialogueSpeaker.TryGetComponent(out DialogueShopOpener shopOpener) && shopOpener.bTryOpenShopAfterDialogue(m_activeDialogueSO, dialogueSequenceData.m_goInteractor))
			{
				// The shop stops the camera presentation when it closes.
				DialogueHandler.FinishDialogueSequence(_dialogueSpeaker, false);
			}
			else if(dialogueSequenceData.m_finishDialogueTimeline != null)
			{
				dialogueSequenceData.m_finishDialogueTimeline.Play(dialogueSequenceData.m_goInteractor, () => DialogueHandler.FinishDialogueSequence(_dialogueSpeaker));
			}
			else
			{
				DialogueHandler.FinishDialogueSequence(_dialogueSpeaker);
			}
		}
	}
}
