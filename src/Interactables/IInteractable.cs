using ELLEDEX.Entities;

namespace ELLEDEX.Interactables
{
	/// <summary>
	/// Something an entity's interaction component can hand the player's interact input to.
	/// </summary>
	public interface IInteractable
	{
		public delegate void InteractionFinishedEvent();

		/// <summary>
		/// Of several interactables in reach, the one of highest priority gets the input.
		/// </summary>
		int iInteractionPriority { get; }

		void IOnInteractionDown(Entity _entity, InteractionFinishedEvent _onFinishedCallback = null);
		void IOnInteractionUp();
	}
}
