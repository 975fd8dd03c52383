using UnityEngine;

namespace LB_Utility.Unity.Animation
{
	/// <summary>
	/// State machine behaviour that calls back into the component it was initialized with when its state is entered.
	/// </summary>
	public abstract class GenericAnimatorStateMachineBehaviour<T> : StateMachineBehaviour
	{
		protected T m_classInstance;

		public void Initialize(T _classInstance)
		{
			m_classInstance = _classInstance;
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			Execute(animator, stateInfo, layerIndex);
		}

		protected abstract void Execute(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
	}
}
