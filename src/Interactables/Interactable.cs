using System;
using System.Collections.Generic;
using ELLEDEX.Entities;
using ELLEDEX.GenericGameEvents;
using UnityEngine;

namespace ELLEDEX.Interactables
{
	[Serializable]
	public class InteractableStateMachine
	{
		[Serializable]
		public class InteractableState
		{
			[SerializeReference] private List<GenericGameEventBase> m_liActivationEvents;

			public List<GenericGameEventBase> liActivationEvents => m_liActivationEvents;
		}

		[SerializeField] private InteractableState m_activationState;

		/// <summary>
		/// The state entered when an interaction starts; its events run then.
		/// </summary>
		public InteractableState ActivationState => m_activationState;
	}

	/// <summary>
	/// A scene object that runs game events when an entity interacts with it, e.g. a shop counter.
	/// </summary>
	public class Interactable : MonoBehaviour
	{
		[SerializeField] private InteractableStateMachine m_interactableStateMachine;

		public InteractableStateMachine InteractableStateMachine => m_interactableStateMachine;

		/// <summary>
		/// Raised with true once an interaction has started.
		/// </summary>
		public event Action<Entity, bool> OnInteractableStateChanged;

		/// <summary>
		/// Runs the activation events for the interactor, then raises <see cref="OnInteractableStateChanged" />.
		/// </summary>
		public void StartInteraction(Entity _interactor)
		{
			GameObject goInteractor = _interactor != null ? _interactor.gameObject : null;
			foreach(GenericGameEventBase activationEvent in m_interactableStateMachine.ActivationState.liActivationEvents)
			{
				activationEvent?.OnActivation(goInteractor, gameObject);
			}
			OnInteractableStateChanged?.Invoke(_interactor, true);
		}
	}
}
