namespace ELLEDEX.Entities.PossessionSystem
{
	/// <summary>
	/// Base of the events of one player, sent through UnityEventManager&lt;PlayerEvent&gt;.
	/// </summary>
	public abstract class PlayerEvent
	{
		public int m_iPlayerId;

		protected PlayerEvent(int _iPlayerId)
		{
			m_iPlayerId = _iPlayerId;
		}
	}

	/// <summary>
	/// Progress of a held interaction, from 0 toward 1; 0 again when the hold is cancelled.
	/// </summary>
	public class PlayerInteractionInputUpdateEvent : PlayerEvent
	{
		public float m_fInputProgress;

		public PlayerInteractionInputUpdateEvent(int _iPlayerId) : base(_iPlayerId) { }
	}
}
