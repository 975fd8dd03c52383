/*
 * Unity animator state-machine behaviour that calls FinishDespawn on its DialogueCharacterVisuals
 * instance when its Execute hook runs.
 */
using LB_Utility.Unity.Animation;

namespace ELLEDEX.DialogueSystem
{
    public class DialogueCharacterAnimatorSMB : GenericAnimatorStateMachineBehaviour<DialogueCharacterVisuals>
    {
        protected override void Execute(UnityEngine.Animator animator, UnityEngine.AnimatorStateInfo stateInfo, int layerIndex)
        {
            m_classInstance.FinishDespawn();
        }
    }
}
