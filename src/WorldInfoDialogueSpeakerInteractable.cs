/*
 * Adds a glow cue to the dialogue speaker interactable. Awake swaps the renderer's world pickup
 * material for a private copy, then sets the copy's glow opacity to 1 while interaction is enabled
 * and to 0 otherwise. The copy is destroyed along with the component, and the shared material
 * asset is never written to.
 */
using System.Linq;
using LB_Utility.Unity.EventManager;
using ELLEDEX.Entities;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.GenericGameEvents;
using ELLEDEX.Interactables;
using LB_Utility.Unity.Extensions;
using UnityEngine;
using UnityEngine.Localization;


namespace ELLEDEX.DialogueSystem
{
    /// <summary>
    /// DialogueSpeakerInteractable using World Info.
    /// </summary>
    public class WorldInfoDialogueSpeakerInteractable: DialogueSpeakerInteractable
    {
        #region Constants
        /// <summary>
        /// Property ID cached once for all instances, so no string lookup happens on each SetFloat.
        /// </summary>
        private static readonly int s_iShaderPropertyId = Shader.PropertyToID("_Glow_Opacity");
        #endregion
        
        #region Variables
        
        [SerializeField] private MeshRenderer m_meshRenderer;
        private Material m_worldInfoMaterialInstance;
        #endregion

        #region Methods

        private void CacheMeshRenderer()
        {
            m_meshRenderer = GetComponentsInChildren<MeshRenderer>().FirstOrDefault(e => !e.name.Contains("placeholder"));
        }
        
        private void OnDestroy()
        {
            if (m_worldInfoMaterialInstance != null)
            {
                // Materials created with Instantiate are not freed with the renderer, so the copy
                // is destroyed here.
                Destroy(m_worldInfoMaterialInstance);
            }
        }
        
        protected override void Awake()
        {
            base.Awake();
            CreateMaterialInstance();
            // Called directly because the base invokes this hook only on a state change, so the
            // initial glow would otherwise never be set.
            OnInteractionEnabledChanged();
        }

        private void CreateMaterialInstance()
        {
            Material[] arMaterials = m_meshRenderer.sharedMaterials;
            for (int i = 0; i < arMaterials.Length; i++)
            {
                Material material = arMaterials[i];
                // Only the first material with this exact name is replaced; without one no copy
                // exists, and the hook does nothing.
                if (material == null || material.name != "mat_details_worldpickups") continue;
                
                m_worldInfoMaterialInstance = Instantiate(material);
                arMaterials[i] = m_worldInfoMaterialInstance;
                // sharedMaterials returns a new array, so the modified array must be assigned
                // back.
                m_meshRenderer.sharedMaterials = arMaterials;
                break;
            }
        }
        
        protected override void OnInteractionEnabledChanged()
        {
            if (m_worldInfoMaterialInstance == null) return;
            
            m_worldInfoMaterialInstance.SetFloat(s_iShaderPropertyId, m_bInteractionEnabled ? 1.0f : 0.0f);
        }

        #endregion
    }
}
