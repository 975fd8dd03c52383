using System.Collections;
using UnityEngine;

namespace LB_Utility.Unity.Extensions
{
	public static class UnityExtensions
	{
		/// <summary>
		/// Layer a GameObject is moved to while its colliders are off, so nothing queries it.
		/// </summary>
		private const int c_iIgnoreRaycastLayer = 2;

		/// <summary>
		/// Stops the routine held in the field, then starts the new one and keeps it there.
		/// </summary>
		public static void StartCoroutine(this MonoBehaviour _monoBehaviour, ref IEnumerator _coroField, IEnumerator _coroRoutine)
		{
			StopCoroutine(_monoBehaviour, ref _coroField);
			_coroField = _coroRoutine;
			_monoBehaviour.StartCoroutine(_coroRoutine);
		}

		/// <summary>
		/// Stops the routine held in the field, if any, and clears the field.
		/// </summary>
		public static void StopCoroutine(this MonoBehaviour _monoBehaviour, ref IEnumerator _coroField)
		{
			if(_coroField != null)
			{
				_monoBehaviour.StopCoroutine(_coroField);
				_coroField = null;
			}
		}

		public static bool bColliderEnabled(this GameObject _go)
		{
			return _go.TryGetComponent(out Collider collider) && collider.enabled;
		}

		/// <summary>
		/// Turns the GameObject's collider on or off. While off, the GameObject sits on the ignore layer and its own
		/// layer is kept in _iLayer, to be restored when it is turned on again.
		/// </summary>
		public static void CustomEnableCollider(this GameObject _go, bool _bEnable, ref int _iLayer)
		{
			if(_go.TryGetComponent(out Collider collider))
			{
				collider.enabled = _bEnable;
			}

			if(_bEnable)
			{
				_go.layer = _iLayer;
			}
			else
			{
				if(_go.layer != c_iIgnoreRaycastLayer)
				{
					_iLayer = _go.layer;
				}
				_go.layer = c_iIgnoreRaycastLayer;
			}
		}
	}
}
