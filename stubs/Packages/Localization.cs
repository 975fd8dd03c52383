// Plain stand-in of the Unity Localization package: locales, localized strings and string tables that a lookup
// really reads. Not the real package.
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization
{
	public class Locale : ScriptableObject
	{
		public string Code { get; private set; }

		public static Locale CreateLocale(string _strCode)
		{
			Locale locale = CreateInstance<Locale>();
			locale.Code = _strCode;
			locale.name = _strCode;
			return locale;
		}
	}

	/// <summary>
	/// A reference to one entry of a string table.
	/// </summary>
	[Serializable]
	public class LocalizedString
	{
		[SerializeField] private string m_strTable;
		[SerializeField] private string m_strEntry;

		public LocalizedString() { }

		public LocalizedString(string _strTable, string _strEntry)
		{
			m_strTable = _strTable;
			m_strEntry = _strEntry;
		}

		public string TableReference => m_strTable;
		public string TableEntryReference => m_strEntry;
		public bool IsEmpty => string.IsNullOrEmpty(m_strTable) || string.IsNullOrEmpty(m_strEntry);
	}
}

namespace UnityEngine.Localization.Tables
{
	public class StringTable
	{
		private readonly Dictionary<string, string> m_dictEntries = new Dictionary<string, string>();

		public void AddEntry(string _strKey, string _strLocalized)
		{
			m_dictEntries[_strKey] = _strLocalized;
		}

		public string GetEntry(string _strKey)
		{
			return m_dictEntries.GetValueOrDefault(_strKey);
		}
	}
}

namespace UnityEngine.Localization.Settings
{
	using UnityEngine.Localization.Tables;

	public static class LocalizationSettings
	{
		public static Locale SelectedLocale { get; set; }
		public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();
		public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();
	}

	public class LocalesProvider
	{
		public List<Locale> Locales { get; } = new List<Locale>();

		public Locale GetLocale(string _strCode)
		{
			return Locales.Find(e => e.Code == _strCode);
		}
	}

	public class LocalizedStringDatabase
	{
		private readonly Dictionary<(string, Locale), StringTable> m_dictTables = new Dictionary<(string, Locale), StringTable>();

		/// <summary>
		/// The table of that name for the locale; an empty one is made the first time.
		/// </summary>
		public StringTable GetTable(string _strTable, Locale _locale)
		{
			if(!m_dictTables.TryGetValue((_strTable, _locale), out StringTable table))
			{
				table = new StringTable();
				m_dictTables[(_strTable, _locale)] = table;
			}
			return table;
		}

		/// <summary>
		/// The entry's text in the locale, or null where the table has no such entry.
		/// </summary>
		public string GetLocalizedString(string _strTable, string _strEntry, Locale _locale)
		{
			return _locale == null ? null : GetTable(_strTable, _locale).GetEntry(_strEntry);
		}
	}
}
