/*
 * Serializable pairing of a first-encounter dialogue and a loop dialogue, each with its own
 * optional progression condition list, plus a flag for continuing into the loop dialogue. Callers
 * read the two assets through the properties and use the two internal checks to learn whether each
 * list's conditions hold.
 */
using ELLEDEX.PlayerProgression.Conditions;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
    [System.Serializable]
    public class DialogueFlow
    {
        [SerializeField]
        private ProgressionMilestoneDataConditionList m_firstEncounterDialogueConditions;
        [SerializeField]
        private Dialogue_SO m_firstEncounterDialogueSO;
        [SerializeField]
        private bool m_bContinueWithLoopDialogue;
        [SerializeField]
        private ProgressionMilestoneDataConditionList m_loopDialogueConditions;
        [SerializeField]
        private Dialogue_SO m_loopDialogueSO;

        /// <summary>
        /// Forces the continue flag to false whenever no loop dialogue is assigned, since there is
        /// nothing to continue into.
        /// </summary>
        private void OnLoopDialogueValueChanged()
        {
            if(m_loopDialogueSO == null)
            {
                m_bContinueWithLoopDialogue = false;
            }
        }

        public DialogueFlow()
        {

        }

        /// <summary>
        /// Sets only the two dialogues; both condition lists stay null, so both checks below return
        /// true.
        /// </summary>
        public DialogueFlow(Dialogue_SO _firstEncounterDialogueSO, Dialogue_SO _loopDialogueSO)
        {
            m_firstEncounterDialogueSO = _firstEncounterDialogueSO;
            m_loopDialogueSO = _loopDialogueSO;
        }

        public bool bContinueWithLoopDialogue => m_bContinueWithLoopDialogue;
        public Dialogue_SO FirstEncounterDialogueSO => m_firstEncounterDialogueSO;
        public ProgressionMilestoneDataConditionList FirstEncounterDialogueConditions => m_firstEncounterDialogueConditions;

        public Dialogue_SO LoopDialogueSO => m_loopDialogueSO;
        public ProgressionMilestoneDataConditionList LoopDialogueConditions => m_loopDialogueConditions;

        internal bool bFirstEncounterDialogueConditionsMet()
        {
            // A missing condition list counts as met.
            return m_firstEncounterDialogueConditions == null || m_firstEncounterDialogueConditions.bCheckProgressionConditions();
        }

        internal bool bLoopDialogueConditionsMet()
        {
            return m_loopDialogueConditions == null || m_loopDialogueConditions.bCheckProgressionConditions();
        }
    }
}
