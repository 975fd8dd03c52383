/*
 * Holds one dialogue sequence's speaker, flows, first-encounter flag, interactor and finish
 * timeline so that start and finish listeners receive them together.
 */
using System.Collections.Generic;
using LB_Utility;
using ELLEDEX.GenericGameEvents;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Caches all dialogue-relevant data if a dialogue sequence starts. Used in the finish event.
	/// </summary>
	public class DialogueSequenceData
	{
		public DialogueSpeaker m_dialogueSpeaker;
		/// <summary>
		/// Stored by reference, so later changes to the caller's list, clearing included, show up
		/// here.
		/// </summary>
		public List<DialogueFlow> m_liDialogueFlows;
		public bool m_bIsFirstEncounter;
		public GameObject m_goInteractor;
		public GameEventTimeline m_finishDialogueTimeline;

		public DialogueSequenceData(DialogueSpeaker dialogueSpeaker, List<DialogueFlow> liDialogueFlows, bool bIsFirstEncounter, GameObject goInteractor, GameEventTimeline _finishDialogueTimeline = null)
		{
			SetData(dialogueSpeaker, liDialogueFlows, bIsFirstEncounter, goInteractor, _finishDialogueTimeline);
		}

		/// <summary>
		/// Overwrites all five fields, allowing one instance to be reused for another sequence.
		/// </summary>
		public void SetData(DialogueSpeaker dialogueSpeaker, List<DialogueFlow> liDialogueFlows, bool bIsFirstEncounter, GameObject goInteractor, GameEventTimeline _finishDialogueTimeline = null)
		{
			m_dialogueSpeaker = dialogueSpeaker;
			m_liDialogueFlows = liDialogueFlows;
			m_bIsFirstEncounter = bIsFirstEncounter;
			m_goInteractor = goInteractor;
			m_finishDialogueTimeline = _finishDialogueTimeline;
		}
	}
}
