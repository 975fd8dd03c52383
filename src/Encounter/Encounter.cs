using UnityEngine;

namespace ELLEDEX.Encounter
{
	/// <summary>
	/// An encounter of the game world; the target that encounter conditions are checked against.
	/// </summary>
	public class Encounter : MonoBehaviour
	{
	}
}
