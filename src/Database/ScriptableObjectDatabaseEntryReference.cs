using System;
using UnityEngine;

namespace ELLEDEX.Database
{
	/// <summary>
	/// Refers to a database asset by its GUID.
	/// </summary>
	[Serializable]
	public class ScriptableObjectDatabaseEntryReference<T> where T : ScriptableObject
	{
		[SerializeField] private string m_strGUID;

		public string strGUID => m_strGUID;
	}
}
