/*
 * Chains a dialogue onto a shop visit: when the linked interactable activates, this component
 * listens for the shop closing and, if the progression milestone conditions are met, starts the
 * speaker's dialogue with the interactor. While the shop is open, it sets the shop manager's
 * static camera presentation flag to the inverse of the condition state. Conditions are set up
 * event-based once the core scene initializer has run, and they are disabled and disposed on
 * destroy.
 */
using ELLEDEX.DataConditions;
using ELLEDEX.Entities;
using ELLEDEX.Interactables;
using ELLEDEX.PlayerProgression.Conditions;
using ELLEDEX.Shop;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using LB_Utility.Unity;
using UnityEngine;


namespace ELLEDEX.DialogueSystem
{
    public class StartDialogueOnShopClose : SerializedMonoBehaviour
    {
        #region Fields
        [SerializeField] private DialogueSpeaker m_dialogueSpeaker;

        /// <summary>
        /// Passed as the last argument of StartDialogue when the shop closes.
        /// </summary>
        [SerializeField, Tooltip("If true, will enter the Dialogue Speaker's Presentation Camera again. Otherwise no Camera changes will be made.")]
        private bool m_bEnableCameraPresentation;

        [SerializeField] private Interactable m_interactable;
        
        [OdinSerialize] private ProgressionMilestoneDataConditionList m_conditionList;

        /// <summary>
        /// Stays false until InitializeConditions runs, so a shop closed before then starts no
        /// dialogue.
        /// </summary>
        private bool m_bConditionsMet;
        private bool m_bShopOpen;
        #endregion


        #region Lifecycle

        private void OnDestroy()
        {
            // Removes a subscription still pending if the object is destroyed while the shop is
            // open.
            ShopManager.s_shopClosedEvent -= OnShopClosed;
            
            if (m_conditionList != null)
            {
                m_conditionList.DisableEventBasedConditionStateChange();
                m_conditionList.Dispose();
            }

        }

        private void Awake()
        {
            m_interactable.OnInteractableStateChanged += OnInteractableStateChanged;
            
            OrderedInitializer<CoreSceneInitializer>.AddInitializedListener(InitializeConditions);

        }
        #endregion

        #region Conditions
        private void InitializeConditions()
        {
            // Without a condition list, the dialogue always follows closing.
            if (m_conditionList == null)
            {
                m_bConditionsMet = true;
            }
            else
            {
                // Seeds the current result and registers OnConditionStateChanged for later
                // changes.
                m_bConditionsMet = m_conditionList.bInitializeConditionsEventBased(OnConditionStateChanged);
            }
        }

        private void OnConditionStateChanged(GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass> _conditionList, bool _bConditionsMet)
        {
            m_bConditionsMet = _bConditionsMet;
            if (m_bShopOpen)
            {
                // Updated only while the shop is open, so a condition change during a visit
                // switches camera presentation right away.
                ShopManager.s_bUseCameraPresentation = !m_bConditionsMet;
            }
        }
        #endregion
        
        private void OnInteractableStateChanged(Entity _interactor, bool _bActive)
        {
            if (!_bActive) return;

            ShopManager.s_shopClosedEvent += OnShopClosed;
            m_bShopOpen = true;
            // Met conditions turn shop camera presentation off, presumably leaving the camera to
            // the dialogue that follows.
            ShopManager.s_bUseCameraPresentation = !m_bConditionsMet;
        }

        private void OnShopClosed(GameObject _goInteractor, ShopAssortment _assortment)
        {
            m_bShopOpen = false;
            // One-shot per visit: the handler removes itself, and the next activation subscribes
            // again.
            ShopManager.s_shopClosedEvent -= OnShopClosed;
            if (m_bConditionsMet)
            {
                DialogueHandler.StartDialogue(m_dialogueSpeaker, _goInteractor, null, null, m_bEnableCameraPresentation);
            }
        }
    }
}
