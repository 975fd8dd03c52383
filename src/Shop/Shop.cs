using System;
using ELLEDEX.GenericGameEvents;
using LB_Utility.Unity.EventManager;
using UnityEngine;

namespace ELLEDEX.Shop
{
	/// <summary>
	/// The goods a shop offers.
	/// </summary>
	public class ShopAssortment : ScriptableObject
	{
	}

	/// <summary>
	/// Opens the shop of its assortment for the interactor.
	/// </summary>
	[Serializable]
	public class OpenShopGameEvent : GenericGameEventBase
	{
		[SerializeField] private ShopAssortment m_shopAssortment;
		[SerializeField] private bool m_bEnterCameraPresentationMode = true;

		public bool bEnterCameraPresentationMode { get => m_bEnterCameraPresentationMode; set => m_bEnterCameraPresentationMode = value; }

		public override void OnActivation(GameObject _goInteractor, GameObject _goEventOwner = null)
		{
			ShopManager.OpenShop(m_shopAssortment, _goInteractor, m_bEnterCameraPresentationMode);
		}
	}

	/// <summary>
	/// The open shop. The shop's UI calls <see cref="CloseShop" />.
	/// </summary>
	public static class ShopManager
	{
		/// <summary>
		/// Set from the opening event; when the shop closes, it decides whether the camera presentation stops.
		/// </summary>
		public static bool s_bUseCameraPresentation;
		public static Action<GameObject, ShopAssortment> s_shopClosedEvent;

		private static ShopAssortment s_openAssortment;
		private static GameObject s_goShopInteractor;

		public static ShopAssortment OpenAssortment => s_openAssortment;

		public static void OpenShop(ShopAssortment _assortment, GameObject _goInteractor, bool _bEnterCameraPresentationMode)
		{
			s_openAssortment = _assortment;
			s_goShopInteractor = _goInteractor;
			s_bUseCameraPresentation = _bEnterCameraPresentationMode;
			if(_bEnterCameraPresentationMode)
			{
				UnityEventManager<GeneralGameEvent>.Instance.TriggerEvent(new EnterCameraPresentationModeEvent(null, null, null));
			}
		}

		public static void CloseShop()
		{
			if(s_bUseCameraPresentation)
			{
				UnityEventManager<GeneralGameEvent>.Instance.TriggerEvent(new StopCameraPresentationModeEvent(null, null, null));
			}

			ShopAssortment closedAssortment = s_openAssortment;
			GameObject goInteractor = s_goShopInteractor;
			s_openAssortment = null;
			s_goShopInteractor = null;
			s_shopClosedEvent?.Invoke(goInteractor, closedAssortment);
		}
	}
}
