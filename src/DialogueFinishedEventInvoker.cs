/*
 * Runs a configured list of game events when a dialogue ends, optionally only for one chosen
 * dialogue asset. Awake subscribes to exactly one source event. The source is the assigned speaker
 * or, if none is set, the static DialogueHandler; the timing chooses between the per-dialogue
 * finished event and the sequence finished event. OnDestroy repeats the same branching to
 * unsubscribe. InvokeExternal fires the same events without any dialogue and passes no interactor.
 */
using ELLEDEX.GenericGameEvents;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
    public class DialogueFinishedEventInvoker : MonoBehaviour
    {
        private enum Timing
        {
            ImmediatelyAfterDialogue,
            OnStopCameraPresentationFadeIn,
        }

        [SerializeField, Tooltip("Optional. If not set, global DialogueHandler Finished events will be used.")]
        private DialogueSpeaker m_dialogueSpeaker;
        [SerializeField]
        private Dialogue_SO m_invokeForDialogueSO;
        [SerializeField]
        private Timing m_eTiming;
        [SerializeReference]
        private GenericGameEventBase[] m_arInvokeEvents;

        /// <summary>
        /// Only ImmediatelyAfterDialogue maps to the per-dialogue finished event; the other timing
        /// uses the sequence finished event. The speaker and timing must stay unchanged after
        /// Awake, because OnDestroy re-derives which handler to remove from them.
        /// </summary>
        private bool bIsDialogueFinishedTiming => m_eTiming == Timing.ImmediatelyAfterDialogue;

        private void OnDestroy()
        {
            if(m_dialogueSpeaker != null)
            {
                if(bIsDialogueFinishedTiming)
                {
                    m_dialogueSpeaker.OnDialogueFinished -= OnDialogueFinished;
                }
                else
                {
                    m_dialogueSpeaker.OnDialogueSequenceFinished -= OnDialogueSequenceFinished;
                }
            }
            else
            {
                if (bIsDialogueFinishedTiming)
                {
                    DialogueHandler.OnDialogueFinished -= OnDialogueFinished;
                }
                else
                {
                    DialogueHandler.OnDialogueSequenceFinished -= OnDialogueSequenceFinished;
                }
            }
        }

        private void Awake()
        {
            if (m_dialogueSpeaker != null)
            {
                if (bIsDialogueFinishedTiming)
                {
                    m_dialogueSpeaker.OnDialogueFinished += OnDialogueFinished;
                }
                else
                {
                    m_dialogueSpeaker.OnDialogueSequenceFinished += OnDialogueSequenceFinished;
                }
            }
            else
            {
                if (bIsDialogueFinishedTiming)
                {
                    DialogueHandler.OnDialogueFinished += OnDialogueFinished;
                }
                else
                {
                    DialogueHandler.OnDialogueSequenceFinished += OnDialogueSequenceFinished;
                }
            }
        }

        private void OnDialogueFinished(Dialogue_SO _dialogueSO, GameObject _goInteractor)
        {
            // With no filter dialogue set, every finished dialogue triggers the events; with one
            // set, only that exact asset does.
            if(m_invokeForDialogueSO != null && m_invokeForDialogueSO != _dialogueSO)
            {
                return;
            }

            InvokeEvents(m_arInvokeEvents, _goInteractor);
        }

        private void OnDialogueSequenceFinished(DialogueSequenceData _dialogueSequenceData)
        {
            OnDialogueSequenceFinished(_dialogueSequenceData.m_liDialogueFlows, _dialogueSequenceData.m_bIsFirstEncounter, _dialogueSequenceData.m_goInteractor);
        }

        /// <summary>
        /// Unpacks nothing itself; the overload above passes it the sequence's flows,
        /// first-encounter flag and interactor.
        /// </summary>
        private void OnDialogueSequenceFinished(List<DialogueFlow> _dialogueFlows, bool _bIsFirstEncounterDialogue, GameObject _goInteractor)
        {
            if (m_invokeForDialogueSO != null)
            {
                // For each flow, picks the first-encounter or the loop dialogue according to the
                // sequence flag and compares it with the filter. Example: flows (F1, L1) and (F2,
                // L2), filter L2, in a sequence that is not a first encounter: L1 and L2 are
                // checked, L2 matches, and the events run once.
                if (_dialogueFlows.Any(e => (_bIsFirstEncounterDialogue ? e.FirstEncounterDialogueSO : e.LoopDialogueSO) == m_invokeForDialogueSO))
                {
                    InvokeEvents(m_arInvokeEvents, _goInteractor);
                }
            }
            else
            {
                InvokeEvents(m_arInvokeEvents, _goInteractor);
            }
        }

        public void InvokeExternal()
        {
            InvokeEvents(m_arInvokeEvents, null);
        }

        /// <summary>
        /// Null entries in the array are skipped. Every other entry receives the interactor, which
        /// is null when this is reached through InvokeExternal.
        /// </summary>
        private void InvokeEvents(GenericGameEventBase[] _arEvents, GameObject _goInteractor)
        {
            GenericGameEventBase currEvent = null;
            for (int i = 0; i < _arEvents.Length; i++)
            {
                currEvent = _arEvents[i];
                currEvent?.OnActivation(_goInteractor);
            }
        }
    }
}
