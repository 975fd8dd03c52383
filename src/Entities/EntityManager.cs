using System;
using LB_Utility.Singletons;

namespace ELLEDEX.Entities
{
	public class EntityManager : MonoBehaviourSingleton<EntityManager>
	{
		private bool m_bPlayerInCombat;

		public bool bPlayerInCombat => m_bPlayerInCombat;

		/// <summary>
		/// Raised when the player enters or leaves combat.
		/// </summary>
		public static event Action<bool> OnPlayerCombatStateChanged;

		/// <summary>
		/// Called by the combat code when the player enters or leaves combat.
		/// </summary>
		public void SetPlayerInCombat(bool _bPlayerInCombat)
		{
			if(m_bPlayerInCombat == _bPlayerInCombat)
				return;

			m_bPlayerInCombat = _bPlayerInCombat;
			OnPlayerCombatStateChanged?.Invoke(m_bPlayerInCombat);
		}
	}
}
