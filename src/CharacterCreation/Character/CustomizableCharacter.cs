using System;
using UnityEngine;

namespace ELLEDEX.CharacterCreation.Character
{
	/// <summary>
	/// A character whose looks are built from a configuration.
	/// </summary>
	public class CustomizableCharacter : MonoBehaviour
	{
		/// <summary>
		/// Raised when a configuration has been loaded onto the character.
		/// </summary>
		public event Action<CharacterCustomizationSaveData> OnConfigurationLoaded;

		public void LoadConfiguration(CharacterCustomizationSaveData _configuration)
		{
			OnConfigurationLoaded?.Invoke(_configuration);
		}
	}
}
