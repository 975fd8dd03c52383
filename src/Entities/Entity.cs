using UnityEngine;

namespace ELLEDEX.Entities
{
	/// <summary>
	/// A character of the game world; a player's entity carries the id of the player who controls it.
	/// </summary>
	public class Entity : MonoBehaviour
	{
		[SerializeField] private int m_iPlayerId;

		public int iPlayerId => m_iPlayerId;
	}
}
