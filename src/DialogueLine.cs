/*
 * Serializable wrapper around one CustomLocalizedString that holds the text of a dialogue line. It
 * passes text requests on to that string, returning null when none is assigned, and can check the
 * text against the character limit that Dialogue_SO defines.
 */
using System;
using ELLEDEX.Loca;
using UnityEngine;
using UnityEngine.Localization;
using Locale = UnityEngine.Localization.Locale;
using LocalizationSettings = UnityEngine.Localization.Settings.LocalizationSettings;

namespace ELLEDEX.DialogueSystem
{
	[Serializable]
	public class DialogueLine
	{
		#region Fields (inspector)

		[SerializeField] private CustomLocalizedString m_customLocalizedString = null;

		#endregion // Fields (inspector)

		/************************************************************************************************************************/

		#region Properties

		public CustomLocalizedString CustomLocalizedString => m_customLocalizedString;

		#endregion // Properties

		/************************************************************************************************************************/

		#region Accessors

		/// <summary>
		/// Evaluates the final formatted localized text of this object (if available and not Empty).
		/// </summary>
		public string strGetLocalizedText(Locale _editorLocaleFallback)
		{
			// Uses the given locale as a fallback; with no string assigned, the result is null
			// rather than empty.
			return m_customLocalizedString?.strGetLocalizedText(_editorLocaleFallback);
		}

		/// <summary>
		/// Evaluates the final formatted localized text of this object (if available and not Empty).
		/// </summary>
		public string strGetLocalizedText()
		{
			// Same as the overload above, but without a fallback locale.
			return m_customLocalizedString?.strGetLocalizedText();
		}

		#endregion // Accessors

		/************************************************************************************************************************/

		#region Data Validation

		private bool bIsAboveCharacterLimit()
		{
			if(m_customLocalizedString == null)
				return false;

			// The length is measured on the "de" locale text when a localized text exists, and on
			// the unlocalized text otherwise.
			Locale germanLocale = LocalizationSettings.AvailableLocales.GetLocale("de");
			string strText = m_customLocalizedString.bHasLocalizedText()
				? m_customLocalizedString.strGetLocalizedText(germanLocale)
				: m_customLocalizedString.strUnlocalizedText;
			// For example, with a limit of 100, a text of 101 characters counts as above the limit
			// and one of 100 does not.
			return strText.Length > Dialogue_SO.c_iDialogueLineCharacterLimit;
		}

		#endregion // Data Validation

		/************************************************************************************************************************/

		public DialogueLine() { }

		/// <summary>
		/// Wraps the raw text in a new CustomLocalizedString, so a line built from code has no
		/// localization entry until one is assigned.
		/// </summary>
		public DialogueLine(string _strText)
		{
			m_customLocalizedString = new CustomLocalizedString(_strText);
		}
	}
}
