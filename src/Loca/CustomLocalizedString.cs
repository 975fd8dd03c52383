using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace ELLEDEX.Loca
{
	/// <summary>
	/// A text that is either a localized string table entry or a raw, unlocalized text.
	/// </summary>
	[Serializable]
	public class CustomLocalizedString
	{
		[SerializeField] private LocalizedString m_localizedString;
		[SerializeField] private string m_strUnlocalizedText;

		public CustomLocalizedString() { }

		public CustomLocalizedString(string _strUnlocalizedText)
		{
			m_strUnlocalizedText = _strUnlocalizedText;
		}

		public CustomLocalizedString(LocalizedString _localizedString)
		{
			m_localizedString = _localizedString;
		}

		public string strUnlocalizedText => m_strUnlocalizedText;

		public bool bHasLocalizedText()
		{
			return m_localizedString != null && !m_localizedString.IsEmpty;
		}

		/// <summary>
		/// The text in the selected locale.
		/// </summary>
		public string strGetLocalizedText()
		{
			return strGetLocalizedText(LocalizationSettings.SelectedLocale);
		}

		/// <summary>
		/// The entry's text in the locale, or the raw text where there is no localized entry.
		/// </summary>
		public string strGetLocalizedText(Locale _locale)
		{
			string strLocalized = bHasLocalizedText()
				? LocalizationSettings.StringDatabase.GetLocalizedString(m_localizedString.TableReference, m_localizedString.TableEntryReference, _locale)
				: null;
			return strLocalized ?? m_strUnlocalizedText;
		}
	}
}
