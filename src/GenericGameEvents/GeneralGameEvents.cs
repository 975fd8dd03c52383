using System;
using UnityEngine;

namespace ELLEDEX.GenericGameEvents
{
	/// <summary>
	/// Base of the events sent through UnityEventManager&lt;GeneralGameEvent&gt;.
	/// </summary>
	public abstract class GeneralGameEvent
	{
	}

	/// <summary>
	/// Moves the camera focus onto a target; a null target returns the focus to the player.
	/// </summary>
	public class SetCameraFocusEvent : GeneralGameEvent
	{
		public struct CameraFocusData
		{
			public float m_fAnchorSmoothTime;
			public float m_fFieldOfView;
			public float m_fZoomSmoothTime;

			public CameraFocusData(float _fAnchorSmoothTime, float _fFieldOfView, float _fZoomSmoothTime)
			{
				m_fAnchorSmoothTime = _fAnchorSmoothTime;
				m_fFieldOfView = _fFieldOfView;
				m_fZoomSmoothTime = _fZoomSmoothTime;
			}
		}

		public GameObject m_goFocusOwner;
		public Transform m_tFocusTarget;
		public CameraFocusData m_cameraFocusData;

		public SetCameraFocusEvent(GameObject _goFocusOwner, Transform _tFocusTarget, CameraFocusData _cameraFocusData)
		{
			m_goFocusOwner = _goFocusOwner;
			m_tFocusTarget = _tFocusTarget;
			m_cameraFocusData = _cameraFocusData;
		}
	}

	/// <summary>
	/// Switches to or from a presentation camera: m_onFadedIn is called when the transition has faded in and the
	/// screen is black, m_onFinished when the transition is over.
	/// </summary>
	public abstract class CameraPresentationModeEvent : GeneralGameEvent
	{
		public Action m_onFadedIn;
		public Action m_onFinished;
		public GameObject m_goPresentationCamera;

		protected CameraPresentationModeEvent(Action _onFadedIn, Action _onFinished, GameObject _goPresentationCamera)
		{
			m_onFadedIn = _onFadedIn;
			m_onFinished = _onFinished;
			m_goPresentationCamera = _goPresentationCamera;
		}
	}

	public class EnterCameraPresentationModeEvent : CameraPresentationModeEvent
	{
		public EnterCameraPresentationModeEvent(Action _onFadedIn, Action _onFinished, GameObject _goPresentationCamera)
			: base(_onFadedIn, _onFinished, _goPresentationCamera) { }
	}

	public class StopCameraPresentationModeEvent : CameraPresentationModeEvent
	{
		public StopCameraPresentationModeEvent(Action _onFadedIn, Action _onFinished, GameObject _goPresentationCamera)
			: base(_onFadedIn, _onFinished, _goPresentationCamera) { }
	}
}
