// Plain stand-ins of the Unity packages Addressables, TextMeshPro and Odin Inspector: not the real packages.
using System;

namespace UnityEngine.AddressableAssets
{
	[Serializable]
	public class AssetReference
	{
		[SerializeField] private string m_AssetGUID;

		public AssetReference(string _strGuid)
		{
			m_AssetGUID = _strGuid;
		}

		public string AssetGUID => m_AssetGUID;

		/// <summary>
		/// True for a well-formed asset GUID: 32 hexadecimal digits.
		/// </summary>
		public bool RuntimeKeyIsValid()
		{
			return Guid.TryParseExact(m_AssetGUID, "N", out _);
		}
	}

	[Serializable]
	public class AssetReferenceT<TObject> : AssetReference where TObject : Object
	{
		public AssetReferenceT(string _strGuid) : base(_strGuid) { }
	}
}

namespace TMPro
{
	[Flags]
	public enum FontStyles
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
	}
}

namespace Sirenix.OdinInspector
{
	public class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
}

namespace Sirenix.Serialization
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class OdinSerializeAttribute : Attribute { }
}
