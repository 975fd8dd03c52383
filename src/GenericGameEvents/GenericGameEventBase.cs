using System;
using UnityEngine;

namespace ELLEDEX.GenericGameEvents
{
	/// <summary>
	/// A game event set up in the inspector and activated by the game, e.g. when an interaction or dialogue ends.
	/// </summary>
	[Serializable]
	public abstract class GenericGameEventBase
	{
		public abstract void OnActivation(GameObject _goInteractor, GameObject _goEventOwner = null);
	}
}
