/*
 * ScriptableObject defining one dialogue entry: its localized text, the font style to render it
 * with, and game events to be read when the dialogue finishes, plus a GUID string exposed through
 * IAssetGuidProvider.
 */
using LB_Utility.Unity;
using ELLEDEX.GenericGameEvents;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;


namespace ELLEDEX.DialogueSystem
{
    [CreateAssetMenu(fileName = "dialogue_SPEAKER_STATE_FIRSTENCOUNTERORLOOP", menuName = "Dialogue System/Dialogue")]
    public class Dialogue_SO : ScriptableObject, IAssetGuidProvider
    {
        #region Properties
        public DialogueText DialogueText => m_dialogueText;
        internal GenericGameEventBase[] arDialogueFinishedEvents => m_arDialogueFinishedEvents;
        public FontStyles eFontStyles => m_eFontStyles;
        #endregion

        #region Fields
        [SerializeField] private string m_strGuid;

        //Dialog
        [SerializeField] private FontStyles m_eFontStyles;
        [SerializeField] private DialogueText m_dialogueText;
        /// <summary>
        /// SerializeReference stores each element by its concrete type, so the array can mix
        /// different GenericGameEventBase subclasses.
        /// </summary>
        [SerializeReference] private GenericGameEventBase[] m_arDialogueFinishedEvents;
        
        /// <summary>
        /// Public per-line character limit; nothing in this class enforces it.
        /// </summary>
        public const int c_iDialogueLineCharacterLimit = 140;
        #endregion

        #region Asset Guid Provider

        public string strGuid 
        {
            get 
            {
                return m_strGuid;
            }
            set 
            {
                m_strGuid = value;
            }
        }
        #endregion
    }
}
