/*
 * ScriptableObject holding one speaker state's dialogue flows; the property returns the serialized
 * array itself, not a copy.
 */
using LB_Utility.Unity;
using ELLEDEX.GenericGameEvents;
using TMPro;
using UnityEngine;


namespace ELLEDEX.DialogueSystem
{
    [CreateAssetMenu(fileName = "dialoguespeakerstate_SPEAKER_STATE", menuName = "Dialogue System/Dialogue Speaker State")]
    public class DialogueSpeakerState_SO : ScriptableObject
    {
        [SerializeField] private DialogueFlow[] m_arDialogueFlows;

        public DialogueFlow[] arDialogueFlows => m_arDialogueFlows;
    }
}
