using System;
using UnityEngine;

namespace ELLEDEX.GenericSceneObjects
{
	/// <summary>
	/// Reports what enters (true) and leaves (false) its trigger collider while it is enabled.
	/// </summary>
	public class GenericTrigger : MonoBehaviour
	{
		private bool m_bTriggerEnabled = true;

		public event Action<bool, GameObject> OnTriggerStateChanged;

		public void EnableTrigger(bool _bEnable)
		{
			m_bTriggerEnabled = _bEnable;
		}

		private void OnTriggerEnter(Collider _other)
		{
			if(m_bTriggerEnabled)
			{
				OnTriggerStateChanged?.Invoke(true, _other.gameObject);
			}
		}

		private void OnTriggerExit(Collider _other)
		{
			if(m_bTriggerEnabled)
			{
				OnTriggerStateChanged?.Invoke(false, _other.gameObject);
			}
		}
	}
}
