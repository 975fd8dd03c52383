/*
 * Makes a dialogue speaker interactable: entity interaction components entering the trigger
 * collider get this object registered with them, and an interact press starts the speaker's
 * dialogue, either at once or after a hold charge. Interaction counts as enabled only while the
 * speaker has any dialogue and its state conditions are fulfilled, and, when configured, only
 * while the player is out of combat. This state is recomputed after the speaker initializes,
 * whenever those speaker values change, and on combat state changes. Two lists track the
 * components recorded inside the trigger and the components this object is registered with, so
 * disabling can unregister from each of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LB_Utility.Unity.EventManager;
using LB_Utility.Unity.Extensions;
using ELLEDEX.Entities;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.Entities.SubComponents;
using ELLEDEX.Interactables;
using ELLEDEX.Loca;
using UnityEngine;


namespace ELLEDEX.DialogueSystem
{
    [RequireComponent(typeof(DialogueSpeaker))]
    public class DialogueSpeakerInteractable : MonoBehaviour, IInteractable
    {
        #region Fields

        /// <summary>
        /// Must be assigned: Awake subscribes to its initialization, and the enable check reads its
        /// dialogue and condition state.
        /// </summary>
        [SerializeField] private DialogueSpeaker m_dialogueSpeaker;
        
        [SerializeField] private Transform m_tInteractionPromptAnchor;
        [SerializeField] private Collider m_interactionTrigger;
        /// <summary>
        /// Seconds the interact button must be held; zero starts the dialogue on the press itself.
        /// </summary>
        [SerializeField][Min(0f)] private float m_fInteractionChargeTime;
        [SerializeField] private CustomLocalizedString m_interactionPrompt;

        /// <summary>
        /// When set, combat state events are subscribed in OnEnable, and a player in combat turns
        /// interaction off.
        /// </summary>
        [SerializeField] private bool m_bDisableDuringCombat;

        /// <summary>
        /// Cached enabled state, compared in UpdateInteractionEnabledState so the collider and
        /// registrations change only on a real transition.
        /// </summary>
        protected bool m_bInteractionEnabled;
        
        /// <summary>
        /// Components that entered the trigger while interaction was enabled; created on first
        /// entry and nulled by UnregisterAllInteractables.
        /// </summary>
        private List<EntityInteractionComponent> m_liInteractionComponentsInTrigger;
        /// <summary>
        /// Components this interactable is currently registered with, kept so each can be
        /// unregistered later.
        /// </summary>
        private List<EntityInteractionComponent> m_liRegisteredInteractionComponents;
        /// <summary>
        /// Layer of the trigger object, passed by ref to CustomEnableCollider whenever the collider
        /// is toggled.
        /// </summary>
        private int m_iInteractionTriggerLayer;

        /// <summary>
        /// Running hold-charge coroutine; IOnInteractionUp checks it to decide whether a charge
        /// must be cancelled.
        /// </summary>
        private IEnumerator m_coroDelayedInteraction;
        /// <summary>
        /// Created on the first charge with that entity's player id and reused for every later
        /// charge.
        /// </summary>
        private PlayerInteractionInputUpdateEvent m_playerInteractionInputUpdateEvent;

        #endregion


        #region Properties

        public int iInteractionPriority => 2;
        /// <summary>
        /// Resolved on each read, so a prompt replaced through UpdateInteractionPromp shows up on
        /// the next read.
        /// </summary>
        public string strActivationPrompt => m_interactionPrompt.strGetLocalizedText();

        public bool bUseRumble => false;
        public bool bUseHoldInteractionRumble => false;
        public float fInteractionChargeTime => m_fInteractionChargeTime;
        public bool bInteractionAllowedDuringCasting => false;
        public bool bPlayInteractionAnimation => false;

        public event Action<IInteractable> UpdateInteractionPrompt;
            
        #endregion

        
        #region Lifecycle

        private void OnDestroy()
        {
            m_playerInteractionInputUpdateEvent = null;
        }

        private void OnEnable()
        {
            //Is called from outside when enabling speaker with task panel, for example.
            if (m_liInteractionComponentsInTrigger != null)
            {
                for (int i = 0; i < m_liInteractionComponentsInTrigger.Count; i++)
                {
                    RegisterInteractionComponent(m_liInteractionComponentsInTrigger[i]);
                }
            }

            // Paired with the unsubscription in OnDisable under the same flag.
            if (m_bDisableDuringCombat)
            {
                EntityManager.OnPlayerCombatStateChanged += OnPlayerCombatStateChanged;
            }
        }

        private void OnDisable()
        {
            if (m_bDisableDuringCombat)
            {
                EntityManager.OnPlayerCombatStateChanged -= OnPlayerCombatStateChanged;
            }
            
            // Unregisters from every registered component and drops both lists, then cancels any
            // pending charge.
            UnregisterAllInteractables();
            this.StopCoroutine(ref m_coroDelayedInteraction);
        }

        protected virtual void Awake()
        {
            // Captured before any toggling, so CustomEnableCollider starts from the trigger's own
            // layer.
            m_iInteractionTriggerLayer = m_interactionTrigger.gameObject.layer;
            // The initial state is read from the collider object, so the first recompute toggles
            // it only if the speaker state disagrees.
            m_bInteractionEnabled = m_interactionTrigger.gameObject.bColliderEnabled() && m_interactionTrigger.gameObject.activeInHierarchy;

            // Enable logic waits for initialization because it reads speaker state.
            m_dialogueSpeaker.OnInitialized += OnDialogueSpeakerInitialized;
        }

        private void OnDialogueSpeakerInitialized()
        {
            UpdateInteractionEnabledState();
            // Both change events ignore their argument and recompute the whole state.
            m_dialogueSpeaker.OnHasAnyDialogueChanged += _bHasAny => UpdateInteractionEnabledState();
            m_dialogueSpeaker.OnStateConditionsFulfilledStateChanged += _bFulfilled => UpdateInteractionEnabledState();
        }

        #endregion
        
        
        #region Interaction Trigger

        private void OnTriggerEnter(Collider _other)
        {
            // Entries are recorded only while interaction is enabled; when it is disabled the
            // collider is also switched off.
            if (m_bInteractionEnabled && _other.bTryGetInteractionComponentFromCollider(out EntityInteractionComponent interactionComponent))
            {
                m_liInteractionComponentsInTrigger ??= new List<EntityInteractionComponent>();
                m_liInteractionComponentsInTrigger.Add(interactionComponent);

                RegisterInteractionComponent(interactionComponent);
            }
        }

        private void RegisterInteractionComponent(EntityInteractionComponent entityInteraction)
        {
            entityInteraction.RegisterInteractable(this);
            m_liRegisteredInteractionComponents ??= new List<EntityInteractionComponent>();
            m_liRegisteredInteractionComponents.Add(entityInteraction);
        }
        

        private void OnTriggerExit(Collider _other)
        {
            if (m_bInteractionEnabled && _other.bTryGetInteractionComponentFromCollider(out EntityInteractionComponent interactionComponent))
            {
                // Null-conditional access is needed because UnregisterAllInteractables may have
                // nulled either list.
                m_liInteractionComponentsInTrigger?.Remove(interactionComponent);
                interactionComponent.UnregisterInteractable(this);
                m_liRegisteredInteractionComponents?.Remove(interactionComponent);
            }
        }

        private void UnregisterAllInteractables()
        {
            if (m_liRegisteredInteractionComponents != null)
            {
                for (int i = 0; i < m_liRegisteredInteractionComponents.Count; i++)
                {
                    m_liRegisteredInteractionComponents[i].UnregisterInteractable(this);
                }

                m_liRegisteredInteractionComponents = null;
            }
            
            m_liInteractionComponentsInTrigger = null;
        }
        #endregion


        #region Interaction Setup

        private void UpdateInteractionEnabledState()
        {
            // Example: with dialogue present and conditions fulfilled, the flag set and the player
            // in combat, the result is false; with the flag unset, combat is ignored and the
            // result is true.
            bool bShouldEnableInteraction = m_dialogueSpeaker.bHasAnyDialogue && m_dialogueSpeaker.bStateConditionsFulfilled &&
                (!m_bDisableDuringCombat || !EntityManager.Instance.bPlayerInCombat);
            
            // Only a transition touches the collider, the registrations and the hook, so repeated
            // calls with an unchanged state do nothing.
            if (bShouldEnableInteraction != m_bInteractionEnabled)
            {
                m_bInteractionEnabled = bShouldEnableInteraction;
                m_interactionTrigger.gameObject.CustomEnableCollider(m_bInteractionEnabled, ref m_iInteractionTriggerLayer);
            
                if (m_bInteractionEnabled)
                {
                    if (m_liInteractionComponentsInTrigger != null)
                    {
                        for (int i = 0; i < m_liInteractionComponentsInTrigger.Count; i++)
                        {
                            RegisterInteractionComponent(m_liInteractionComponentsInTrigger[i]);
                        }
                    }
                }
                else
                {
                    // This also nulls the trigger list, so the re-register loop above has nothing
                    // to work on until new trigger entries arrive.
                    UnregisterAllInteractables();
                }
                
                // Subclass hook, called only after an actual state change.
                OnInteractionEnabledChanged();
            }
        }

        protected virtual void OnInteractionEnabledChanged() {}
        
        public bool bUseContinuousInteractionVFX() => true;


        public void IOnInteractionDown(Entity _entity, IInteractable.InteractionFinishedEvent _onFinishedCallback = null)
        {
            // A positive charge time means the button must be held; an early release calls
            // IOnInteractionUp, which stops the coroutine.
            if (m_fInteractionChargeTime > 0.0f)
            {
                this.StartCoroutine(ref m_coroDelayedInteraction, coroStartInteractionAfterDelay(_entity, _onFinishedCallback));
            }
            else
            {
                StartInteraction(_entity, _onFinishedCallback);
            }
        }
        
        private IEnumerator coroStartInteractionAfterDelay(Entity _entity, IInteractable.InteractionFinishedEvent _onFinishedCallback = null)
        {
            if (m_playerInteractionInputUpdateEvent == null) m_playerInteractionInputUpdateEvent = new PlayerInteractionInputUpdateEvent(_entity.iPlayerId);
            float fTime = 0.0f;
            while(fTime < m_fInteractionChargeTime)
            {
                fTime += Time.deltaTime;
                // Progress is elapsed time over charge time: with a 2 s charge, after 0.5 s the
                // event reports 0.25, and the last frame can exceed 1 because fTime overshoots.
                m_playerInteractionInputUpdateEvent.m_fInputProgress = fTime / m_fInteractionChargeTime;
                UnityEventManager<PlayerEvent>.Instance.TriggerEvent(m_playerInteractionInputUpdateEvent);
                yield return null;
            }
            
            // Reached only if neither IOnInteractionUp nor OnDisable stopped the coroutine first.
            StartInteraction(_entity, _onFinishedCallback);
        }

        private void StartInteraction(Entity _entity, IInteractable.InteractionFinishedEvent _onFinishedCallback)
        {
            // The callback runs right after StartDialogue returns, not when the dialogue ends.
            DialogueHandler.StartDialogue(m_dialogueSpeaker, _entity.gameObject);
            
            if (_onFinishedCallback != null)
            {
            	_onFinishedCallback();
            }
        }

        public void IOnInteractionUp()
        {
            if (m_coroDelayedInteraction != null)
            {
                this.StopCoroutine(ref m_coroDelayedInteraction);
                // After cancelling, the player's displayed charge progress is reset to zero.
                m_playerInteractionInputUpdateEvent.m_fInputProgress = 0.0f;
                UnityEventManager<PlayerEvent>.Instance.TriggerEvent(m_playerInteractionInputUpdateEvent);
            }
        }

        public Vector3 v3GetInteractionHintPosition()
        {
            return m_tInteractionPromptAnchor.position;
        }

        public void UpdateInteractionPromp(CustomLocalizedString _newLocalizedString)
        {
            // Raises UpdateInteractionPrompt so listeners can re-read strActivationPrompt.
            m_interactionPrompt = _newLocalizedString;
            UpdateInteractionPrompt?.Invoke(this);
        }

        #endregion


        #region Combat

        private void OnPlayerCombatStateChanged(bool _bPlayerInCombat)
        {
            UpdateInteractionEnabledState();
            
            // Logs the resulting enabled state with this object as context.
            Debug.Log($"Interactable {name} after combat state changed is interactable {m_bInteractionEnabled}", this);
        }

        #endregion
    }
}
