using System.Linq;
using ELLEDEX.DataConditions;
using ELLEDEX.Entities;
using ELLEDEX.GenericGameEvents;
using ELLEDEX.Interactables;
using ELLEDEX.Shop;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Opens a shop after a specific dialogue is done.
	/// </summary>
	[RequireComponent(typeof( DialogueSpeaker))]
	public class DialogueShopOpener : MonoBehaviour
	{
		[SerializeField] private Dialogue_SO				m_openAfterDialogueSO;
		[SerializeField] private Interactable				m_interactable;

		private OpenShopGameEvent							m_openShopGameEvent;

		public bool bTryOpenShopAfterDialogue(Dialogue_SO _activeDialogueSO, GameObject _goInteractor)
		{
			// Reference equality. A null dialogue matches only when no dialogue is assigned.
			if(_activeDialogueSO != m_openAfterDialogueSO)
				return false;

			// Uses the first OpenShopGameEvent in the activation state. Without one, no shop is
			// opened and false is returned.
			m_openShopGameEvent = m_interactable.InteractableStateMachine.ActivationState.liActivationEvents.FirstOrDefault(e => e is OpenShopGameEvent)
			                         as OpenShopGameEvent;

			if(m_openShopGameEvent == null)
			{
				return false;
			}

			bool bTempCameraPresentationSetting = m_openShopGameEvent.bEnterCameraPresentationMode;

			// simply deactivating the camera presentation would result in reactivating the dialogue camera presentation until the shop is rendered -> deactivate it only temporarily
			m_openShopGameEvent.bEnterCameraPresentationMode = false;
			// A null interactor or one without Entity passes null on.
			m_interactable.StartInteraction(_goInteractor?.GetComponent<Entity>());
			m_openShopGameEvent.bEnterCameraPresentationMode = bTempCameraPresentationSetting;

			// This is set to true no matter what the event's own setting was.
			ShopManager.s_bUseCameraPresentation = true;
			return true;
		}


		public void SetOpenAfterDialogue(Dialogue_SO _openAfterDialogueSO)
		{
			m_openAfterDialogueSO = _openAfterDialogueSO;
		}
	}
}
