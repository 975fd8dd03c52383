/*
 * Game event that, when activated, forces the assigned speaker into a dialogue through
 * DialogueHandler.StartForcedDialogue. It forwards the camera settings, the camera-transition
 * flag, an optional finish timeline and two event lists to that call. Each event list is wrapped
 * in a callback handed to DialogueHandler. Each callback runs its list with the interactor and
 * owner that were given to OnActivation.
 */
using ELLEDEX.GenericGameEvents;
using Sirenix.Serialization;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
    public class ForceDialogueGameEvent : GenericGameEventBase
    {
        [SerializeField]
        private DialogueSpeaker m_dialogueSpeaker;

        [SerializeField]
        private bool m_bEnableCameraFocusEvent = true;
        /// <summary>
        /// Min(0) keeps these inspector values from going negative; they are used only when the
        /// camera focus event is enabled.
        /// </summary>
        [SerializeField, Min(0)] private float m_fCameraAnchorSmoothTime = 1f;
        [SerializeField, Min(0)] private float m_fCameraFieldOfView = 9f;
        [SerializeField, Min(0)] private float m_fZoomSmoothTime = 1f;

        [SerializeField]
        private bool m_bEnableCameraTransition = true;
        [Tooltip("These Events are invoked when the Start Dialogue Presentation Camera transition has faded in and the screen is black.")]
        [OdinSerialize]
        private GenericGameEventBase[] m_arEventsOnTransitionFadeIn;

        [Tooltip("(Optional) This Timeline is played when the Dialogue is over and the Dialogue UI is hidden, before the Stop Transition is started.")]
        [SerializeField]
        private GameEventTimeline m_dialogueFinishTimeline;

        [Tooltip("These Events are invoked when the Stop Dialogue Presentation Camera transition has faded in and the screen is black.")]
        [OdinSerialize]
        private GenericGameEventBase[] m_arEventsOnStopTransitionFadeIn;

        public override void OnActivation(GameObject _goInteractor, GameObject _goEventOwner = null)
        {
            // Without a speaker, activation does nothing.
            if(m_dialogueSpeaker == null)
            {
                return;
            }

            if(m_bEnableCameraFocusEvent)
            {
                // The three camera values are packed into a CameraFocusData. The else branch
                // passes false in that argument position instead, and the rest of the arguments
                // are identical.
                DialogueHandler.StartForcedDialogue(m_dialogueSpeaker, _goInteractor, new SetCameraFocusEvent.CameraFocusData(m_fCameraAnchorSmoothTime, m_fCameraFieldOfView, m_fZoomSmoothTime),
                                                    () => PerformEventsOnCameraTransition(m_arEventsOnTransitionFadeIn),
                                                    () => PerformEventsOnCameraTransition(m_arEventsOnStopTransitionFadeIn), m_bEnableCameraTransition, m_dialogueFinishTimeline);
            }
            else
            {
                DialogueHandler.StartForcedDialogue(m_dialogueSpeaker, _goInteractor, false,
                                                    () => PerformEventsOnCameraTransition(m_arEventsOnTransitionFadeIn),
                                                    () => PerformEventsOnCameraTransition(m_arEventsOnStopTransitionFadeIn), m_bEnableCameraTransition, m_dialogueFinishTimeline);
            }

            // Local function that captures _goInteractor and _goEventOwner, so the callbacks
            // forward this activation's values even if they run after OnActivation has returned.
            void PerformEventsOnCameraTransition(GenericGameEventBase[] _arEvents)
            {
                // Null or empty arrays do nothing; null entries inside the loop are skipped.
                if(_arEvents == null || _arEvents.Length == 0)
                {
                    return;
                }

                for (int i = 0; i < _arEvents.Length; i++)
                {
                    GenericGameEventBase currEvent = _arEvents[i];
                    currEvent?.OnActivation(_goInteractor, _goEventOwner);
                }
            }
        }
    }
}
