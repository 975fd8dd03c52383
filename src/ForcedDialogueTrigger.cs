/*
 * Starts a forced dialogue with the assigned speaker when the attached generic trigger activates,
 * then disables the trigger so it fires once. In first-encounter mode the trigger stays off until
 * the speaker has initialized, and it is enabled only if the speaker reports a first encounter
 * dialogue.
 */
using ELLEDEX.GenericSceneObjects;
using UnityEngine;


namespace ELLEDEX.DialogueSystem
{
    [RequireComponent(typeof(GenericTrigger))]
    public class ForcedDialogueTrigger : MonoBehaviour
    {
        #region Fields

        [SerializeField] private GenericTrigger m_trigger;
        [SerializeField] private DialogueSpeaker m_dialogueSpeaker;
        [SerializeField, Tooltip("If true, this Trigger is disabled when the assigned Dialogue Speaker does not have a First Encounter Dialogue.")] private bool m_bEnableOnlyIfFirstEncounterDialogue;

        #endregion


        #region Lifecycle

        private void Awake()
        {
            m_trigger.OnTriggerStateChanged += OnTriggerStateChanged;

            if (m_bEnableOnlyIfFirstEncounterDialogue)
            {
                // Starts disabled so it cannot fire before the speaker's first encounter state is
                // known; with no speaker assigned it stays off.
                m_trigger.EnableTrigger(false);

                if (m_dialogueSpeaker != null)
                {
                    m_dialogueSpeaker.AddInitializedListener(OnDialogueSpeakerInitialized);
                }
            }
        }

        private void OnDialogueSpeakerInitialized()
        {
            m_trigger.EnableTrigger(m_dialogueSpeaker.bHasFirstEncounterDialogue);
        }

        private void OnTriggerStateChanged(bool _bTriggerActive, GameObject _goChangedBy)
        {
            // Ignores deactivation, a missing speaker and, in first-encounter mode, a speaker
            // without a first encounter dialogue.
            if (!_bTriggerActive ||
                m_dialogueSpeaker == null ||
                m_bEnableOnlyIfFirstEncounterDialogue && !m_dialogueSpeaker.bHasFirstEncounterDialogue)
            {
                return;
            }
            
            // Disabled before the dialogue starts, so a re-entry cannot start it again.
            m_trigger.EnableTrigger(false);
            DialogueHandler.StartForcedDialogue(m_dialogueSpeaker, _goChangedBy);
        }

        #endregion
    }
}
