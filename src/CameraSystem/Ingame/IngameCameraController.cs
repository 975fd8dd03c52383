using ELLEDEX.GenericGameEvents;
using LB_Utility.Unity.EventManager;
using UnityEngine;

namespace ELLEDEX.CameraSystem.Ingame
{
	/// <summary>
	/// The core scene's camera: keeps the focus target and data, and switches presentation cameras on and off.
	/// Transitions take no time here, so their callbacks come at once.
	/// </summary>
	public class IngameCameraController : MonoBehaviour
	{
		private Transform m_tFocusTarget;
		private SetCameraFocusEvent.CameraFocusData m_cameraFocusData;
		private GameObject m_goActivePresentationCamera;

		/// <summary>
		/// Null while the camera follows the player.
		/// </summary>
		public Transform tFocusTarget => m_tFocusTarget;
		public SetCameraFocusEvent.CameraFocusData CameraFocusData => m_cameraFocusData;
		/// <summary>
		/// Null while no presentation camera is on.
		/// </summary>
		public GameObject goActivePresentationCamera => m_goActivePresentationCamera;

		private void OnEnable()
		{
			UnityEventManager<GeneralGameEvent>.Instance.AddListener<SetCameraFocusEvent>(OnSetCameraFocus);
			UnityEventManager<GeneralGameEvent>.Instance.AddListener<EnterCameraPresentationModeEvent>(OnEnterCameraPresentationMode);
			UnityEventManager<GeneralGameEvent>.Instance.AddListener<StopCameraPresentationModeEvent>(OnStopCameraPresentationMode);
		}

		private void OnDisable()
		{
			UnityEventManager<GeneralGameEvent>.Instance.RemoveListener<SetCameraFocusEvent>(OnSetCameraFocus);
			UnityEventManager<GeneralGameEvent>.Instance.RemoveListener<EnterCameraPresentationModeEvent>(OnEnterCameraPresentationMode);
			UnityEventManager<GeneralGameEvent>.Instance.RemoveListener<StopCameraPresentationModeEvent>(OnStopCameraPresentationMode);
		}

		private void OnSetCameraFocus(SetCameraFocusEvent _event)
		{
			m_tFocusTarget = _event.m_tFocusTarget;
			m_cameraFocusData = _event.m_cameraFocusData;
		}

		private void OnEnterCameraPresentationMode(EnterCameraPresentationModeEvent _event)
		{
			m_goActivePresentationCamera = _event.m_goPresentationCamera;
			m_goActivePresentationCamera?.SetActive(true);
			_event.m_onFadedIn?.Invoke();
			_event.m_onFinished?.Invoke();
		}

		/// <summary>
		/// Ends the presentation that is on, whichever camera the event names.
		/// </summary>
		private void OnStopCameraPresentationMode(StopCameraPresentationModeEvent _event)
		{
			m_goActivePresentationCamera?.SetActive(false);
			m_goActivePresentationCamera = null;
			_event.m_onFadedIn?.Invoke();
			_event.m_onFinished?.Invoke();
		}
	}
}
