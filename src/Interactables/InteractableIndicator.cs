using UnityEngine;

namespace ELLEDEX.Interactables
{
	/// <summary>
	/// Shows or hides a marker over an interactable.
	/// </summary>
	public class InteractableIndicator : MonoBehaviour
	{
		[SerializeField] private GameObject m_goTarget;

		private IInteractable m_interactable;

		public void SetInteractable(IInteractable _interactable)
		{
			m_interactable = _interactable;
		}

		public void SetTargetActiveState(bool _bActive)
		{
			m_goTarget.SetActive(_bActive);
		}
	}
}
