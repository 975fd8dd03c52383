using LB_Utility.Unity;
using ELLEDEX.Database;
using ELLEDEX.Loca;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Data of a dialogue speaker not dependent on state dialogue flows
	/// </summary>
	[CreateAssetMenu(fileName = "dialoguespeakerdata_SPEAKER", menuName = "Dialogue System/Dialogue Speaker Data")]
	public class DialogueSpeakerData_SO : ScriptableObject, IAssetGuidProvider
	{
		[SerializeField] private CustomLocalizedString m_speakerName;
		/// <summary>
		/// Save data records encounters under this key, so changing it loses stored progress for
		/// the speaker.
		/// </summary>
		[SerializeField] private string m_strGuid;

		public CustomLocalizedString SpeakerName => m_speakerName;
		public string strGuid { get => m_strGuid; set => m_strGuid = value; }
	}
}
