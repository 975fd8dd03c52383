/*
 * Serializable Addressables reference restricted to Dialogue_SO assets, constructed from an asset
 * GUID string.
 */
using UnityEngine.AddressableAssets;


namespace ELLEDEX.DialogueSystem
{
    [System.Serializable]
    public class DialogueAssetReference : AssetReferenceT<Dialogue_SO>
    {
        public DialogueAssetReference(string guid) : base(guid) { }
    }
}
