using System.Collections.Generic;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.Interactables;
using UnityEngine;

namespace ELLEDEX.Entities.SubComponents
{
	/// <summary>
	/// Holds the interactables in reach of its entity and hands the player's interact input to the one of highest
	/// priority.
	/// </summary>
	[RequireComponent(typeof(Entity))]
	public class EntityInteractionComponent : MonoBehaviour
	{
		private readonly List<IInteractable> m_liInteractables = new List<IInteractable>();
		private IInteractable m_pressedInteractable;

		public void RegisterInteractable(IInteractable _interactable)
		{
			m_liInteractables.Add(_interactable);
		}

		public void UnregisterInteractable(IInteractable _interactable)
		{
			m_liInteractables.Remove(_interactable);
		}

		/// <summary>
		/// The player pressed interact. No new interaction starts while the controls are in the Dialogue rule set.
		/// </summary>
		public void OnInteractionPressed()
		{
			if(m_liInteractables.Count == 0 || EntityPossessionManager.Instance.bIsControllerMapRuleSetActive(InputUtils.ControllerMapRuleSet.Dialogue))
				return;

			m_pressedInteractable = m_liInteractables[0];
			for(int i = 1; i < m_liInteractables.Count; i++)
			{
				if(m_liInteractables[i].iInteractionPriority > m_pressedInteractable.iInteractionPriority)
				{
					m_pressedInteractable = m_liInteractables[i];
				}
			}
			m_pressedInteractable.IOnInteractionDown(GetComponent<Entity>());
		}

		/// <summary>
		/// The player released interact: the interactable that got the press gets the release.
		/// </summary>
		public void OnInteractionReleased()
		{
			m_pressedInteractable?.IOnInteractionUp();
			m_pressedInteractable = null;
		}
	}

	public static class InteractionColliderExtensions
	{
		public static bool bTryGetInteractionComponentFromCollider(this Collider _collider, out EntityInteractionComponent _interactionComponent)
		{
			return _collider.TryGetComponent(out _interactionComponent);
		}
	}
}
