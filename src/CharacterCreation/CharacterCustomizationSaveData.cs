using System;

namespace ELLEDEX.CharacterCreation
{
	/// <summary>
	/// A saved character configuration.
	/// </summary>
	[Serializable]
	public class CharacterCustomizationSaveData
	{
	}
}
