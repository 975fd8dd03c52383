using ELLEDEX.Audio;
using UnityEngine;
using ELLEDEX.CharacterCreation;
using ELLEDEX.CharacterCreation.Character;
using LB_Utility.Singletons;

namespace ELLEDEX.DialogueSystem
{
    public class DialogueCharacterVisuals : MonoBehaviour
    {
        static readonly int s_iDespawnAnimatorParam = Animator.StringToHash("triggerDespawn");

        [SerializeField]
        private Animator m_animator;
        [SerializeField]
        private ParticleSystem m_spawnVfx;
        [SerializeField]
        private AudioClipData m_spawnSfx;
        [SerializeField]
        private ParticleSystem m_despawnVfx;
        [SerializeField]
        private AudioClipData m_despawnSfx;

        private CustomizableCharacter m_character;

        /* Despawn animators will be deactivated when character is disabled.
         * Since we don't want the animator to play when dialogue ends, clear these up on disable, and reload on enable, too.
         */
        private DialogueCharacterAnimatorSMB[] m_arAnimatorSMB = null; 

        private void OnDestroy()
        {
            if (m_character != null)
            {
                m_character.OnConfigurationLoaded -= OnCharacterConfigLoaded;
            }
        }

        private void Awake()
        {
            // Without an animator, or a CustomizableCharacter on it, no reload hook is registered
            // and only OnEnable binds the behaviours.
            if(m_animator != null && m_animator.TryGetComponent(out m_character))
            {
                m_character.OnConfigurationLoaded += OnCharacterConfigLoaded;
            }
        }

        private void OnCharacterConfigLoaded(CharacterCustomizationSaveData obj)
        {
            InitializeAnimatorStateMachineBehaviours();
        }

        private void OnDisable()
        {
            DestroyAnimatorStateMachineBehaviours();
        }

        private void OnEnable()
        {
            InitializeAnimatorStateMachineBehaviours();
        }

        /// <summary>
        /// Rebinds every DialogueCharacterVisuals behaviour to this component. It is called again
        /// after a character configuration load because the behaviours must be fetched again then.
        /// It expects m_animator to be assigned.
        /// </summary>
        private void InitializeAnimatorStateMachineBehaviours()
        {
            DestroyAnimatorStateMachineBehaviours();

            m_arAnimatorSMB = m_animator.GetBehaviours<DialogueCharacterAnimatorSMB>();

            DialogueCharacterAnimatorSMB currSMB = null;
            for (int i = 0; i < m_arAnimatorSMB.Length; i++)
            {
                currSMB = m_arAnimatorSMB[i];
                currSMB.Initialize(this);
            }
        }

        private void DestroyAnimatorStateMachineBehaviours()
        {
            if (m_arAnimatorSMB == null)
            {
                return;
            }

            for (int i = 0; i < m_arAnimatorSMB.Length; i++)
            {
                /* Store as local variable since implicit object equality check does nothing,
                 * if we used it on m_arAnimatorSMB directly it would always evaluate to true, because the object it not destroyed till next frame.
                 * That is why we first store it as local variable, and can then refer to it in the next inner call.
                 */
                DialogueCharacterAnimatorSMB AnimatorSMB = m_arAnimatorSMB[i];
                if (AnimatorSMB == null)
                {
                    continue;
                }

                // The instances are destroyed and not just dropped, so a despawn state reached
                // after disable has nothing to call back into.
                Destroy(AnimatorSMB);
            }

            m_arAnimatorSMB = null;
        }

        public void Spawn()
        {
            // Activation triggers OnEnable, which binds fresh behaviour instances before the
            // trigger in Despawn can be used.
            gameObject.SetActive(true);

            // SetActive(true) does not help when a parent is inactive. In that case effects and
            // sound are skipped, so nothing plays for an invisible speaker.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            m_spawnVfx.Play();
            GameplaySFXHelper.Instance.PlayOneShot(m_spawnSfx, transform.position, transform.rotation);
        }

        public void Despawn()
        {
            // An inactive animator cannot process the trigger. Skipping it keeps a stale trigger
            // from firing on the next spawn.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Disable will be called via Animation Event.
            m_animator.SetTrigger(s_iDespawnAnimatorParam);
        }

        /// <summary>
        /// Ends a despawn started by Despawn. It runs only after the animator reaches the state
        /// holding the behaviour that calls it.
        /// </summary>
        public void FinishDespawn()
        {
            /* Despawn particle effect has to persist despawn of this objet, thus its parent has to be removed.
             * But since we want to enable and disable (pooling) this object, we keep the reference and remove the parent here
             * instead of in the prefab hierarchy.
             */
            m_despawnVfx.transform.SetParent(null, true);
            // The effect stays detached from now on and does not follow the character, so it is
            // moved to the character each time, where the despawn sound plays too.
            m_despawnVfx.transform.position = transform.position;
            m_despawnVfx.transform.rotation = transform.rotation;
            m_despawnVfx.Play();

            GameplaySFXHelper.Instance.PlayOneShot(m_despawnSfx, transform.position, transform.rotation);

            // Deactivating here triggers OnDisable, which destroys the behaviour instances, so a
            // later enable starts with fresh ones.
            gameObject.SetActive(false);
        }
    }
}
