using UnityEngine;

namespace ELLEDEX.CameraSystem.Ingame
{
	/// <summary>
	/// Marks the presentation camera of a speaker or scene; its GameObject is active while the camera presents.
	/// </summary>
	public class PresentationCameraHelper : MonoBehaviour
	{
	}
}
