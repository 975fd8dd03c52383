using System;
using System.Collections.Generic;
using ELLEDEX.Database;
using ELLEDEX.DialogueSystem;

namespace ELLEDEX.PlayerProgression
{
	/// <summary>
	/// The player's dialogue progress: which first encounter dialogues were seen and which speakers were encountered,
	/// by asset GUID.
	/// </summary>
	public static class ProgressionSaveData
	{
		private static readonly HashSet<string> s_hashSeenFirstEncounterDialogues = new HashSet<string>();
		private static readonly HashSet<string> s_hashEncounteredDialogueSpeakers = new HashSet<string>();

		public static event Action<string> OnFirstEncounterDialogueSeen;
		public static event Action<string> OnDialogueSpeakerEncountered;

		#region First Encounter Dialogues

		public static bool bHasSeenFirstEncounterDialogue(string _strGuid)
		{
			return _strGuid != null && s_hashSeenFirstEncounterDialogues.Contains(_strGuid);
		}

		public static bool bHasSeenFirstEncounterDialogue(ScriptableObjectDatabaseEntryReference<Dialogue_SO> _dialogueReference)
		{
			return bHasSeenFirstEncounterDialogue(_dialogueReference?.strGUID);
		}

		/// <summary>
		/// Returns true and raises <see cref="OnFirstEncounterDialogueSeen" /> only the first time.
		/// </summary>
		public static bool bMarkFirstEncounterDialogueAsSeen(string _strGuid)
		{
			if(!s_hashSeenFirstEncounterDialogues.Add(_strGuid))
				return false;

			OnFirstEncounterDialogueSeen?.Invoke(_strGuid);
			return true;
		}

		public static void RemoveSeenFirstEncounterDialogue(string _strGuid)
		{
			s_hashSeenFirstEncounterDialogues.Remove(_strGuid);
		}

		#endregion

		#region Dialogue Speakers

		public static bool bHasEncounteredDialogueSpeaker(ScriptableObjectDatabaseEntryReference<DialogueSpeakerData_SO> _speakerReference)
		{
			return _speakerReference?.strGUID != null && s_hashEncounteredDialogueSpeakers.Contains(_speakerReference.strGUID);
		}

		/// <summary>
		/// Returns true and raises <see cref="OnDialogueSpeakerEncountered" /> only the first time.
		/// </summary>
		public static bool bEncounterDialogueSpeaker(string _strGuid)
		{
			if(!s_hashEncounteredDialogueSpeakers.Add(_strGuid))
				return false;

			OnDialogueSpeakerEncountered?.Invoke(_strGuid);
			return true;
		}

		#endregion
	}
}
