using LB_Utility.Singletons;
using UnityEngine;

namespace ELLEDEX.Audio
{
	/// <summary>
	/// A sound effect asset.
	/// </summary>
	public class AudioClipData : ScriptableObject
	{
		[SerializeField] private AudioClip m_audioClip;

		public AudioClip AudioClip => m_audioClip;
	}

	/// <summary>
	/// Plays gameplay sound effects in the world.
	/// </summary>
	public class GameplaySFXHelper : MonoBehaviourSingleton<GameplaySFXHelper>
	{
		public void PlayOneShot(AudioClipData _audioClipData, Vector3 _v3Position, Quaternion _rotation)
		{
			AudioSource.PlayClipAtPoint(_audioClipData.AudioClip, _v3Position);
		}
	}
}
