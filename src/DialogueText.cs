/*
 * Serializable wrapper around a CustomLocalizedString for one dialogue line; its constructors
 * build the wrapped string from nothing, from a plain string or from a Unity LocalizedString, and
 * the text is resolved through it on each request.
 */
using System;
using ELLEDEX.Loca;
using UnityEngine;
using UnityEngine.Localization;


namespace ELLEDEX.DialogueSystem
{
    [Serializable]
    public class DialogueText
    {
        #region Properties
        
        public CustomLocalizedString Text => m_text;
        
        #endregion
        
        
        #region Fields

        [SerializeField] private CustomLocalizedString m_text;

        public string strGetLocalizedText() 
        {
            return m_text.strGetLocalizedText();
        }
        
        #endregion

        #region Constructors
        public DialogueText()
        {
            // Keeps m_text non-null for instances created without arguments.
            m_text = new CustomLocalizedString();
        }

        public DialogueText(string _strText)
        {
            m_text = new CustomLocalizedString(_strText);
        }
        
        public DialogueText(LocalizedString _localizedString)
        {
            m_text = new CustomLocalizedString(_localizedString);
        }
        #endregion
    }
}
