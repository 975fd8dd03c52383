// Plain stand-ins of the Unity engine's animation, rendering, particle, audio and math types: not the real engine.
// Rendering, particles and audio are devices here: they only say what they would show or play.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	#region Animation

	public class Animator : Behaviour
	{
		private static readonly Dictionary<string, int> s_dictHashes = new Dictionary<string, int>();
		private readonly Dictionary<int, List<StateMachineBehaviour>> m_dictStateBehaviours = new Dictionary<int, List<StateMachineBehaviour>>();

		public static int StringToHash(string _strName)
		{
			if(!s_dictHashes.TryGetValue(_strName, out int iHash))
			{
				iHash = s_dictHashes.Count + 1;
				s_dictHashes[_strName] = iHash;
			}
			return iHash;
		}

		/// <summary>
		/// Stand-in only: gives this animator a state of its controller, entered by the named trigger and holding these
		/// behaviours.
		/// </summary>
		public void AddState(string _strTrigger, params StateMachineBehaviour[] _arBehaviours)
		{
			m_dictStateBehaviours[StringToHash(_strTrigger)] = _arBehaviours.ToList();
		}

		/// <summary>
		/// Enters the state the trigger leads to at once, calling OnStateEnter on its behaviours; an inactive animator
		/// processes no trigger.
		/// </summary>
		public void SetTrigger(int _iHash)
		{
			if(!gameObject.activeInHierarchy || !m_dictStateBehaviours.TryGetValue(_iHash, out List<StateMachineBehaviour> liBehaviours))
				return;

			foreach(StateMachineBehaviour behaviour in liBehaviours.ToArray())
			{
				if(behaviour != null)
				{
					behaviour.OnStateEnter(this, new AnimatorStateInfo(), 0);
				}
			}
		}

		/// <summary>
		/// The controller's behaviours of that type; destroyed ones are replaced by fresh instances.
		/// </summary>
		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			foreach(List<StateMachineBehaviour> liBehaviours in m_dictStateBehaviours.Values)
			{
				for(int i = 0; i < liBehaviours.Count; i++)
				{
					if(liBehaviours[i] == null)
					{
						liBehaviours[i] = (StateMachineBehaviour)ScriptableObject.CreateInstance(liBehaviours[i].GetType());
					}
				}
			}
			return m_dictStateBehaviours.Values.SelectMany(e => e).OfType<T>().ToArray();
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public struct AnimatorStateInfo { }

	#endregion

	#region Rendering

	public class Material : Object
	{
		private Dictionary<int, float> m_dictFloats = new Dictionary<int, float>();

		public void SetFloat(int _iId, float _fValue)
		{
			m_dictFloats[_iId] = _fValue;
		}

		public float GetFloat(int _iId)
		{
			return m_dictFloats.GetValueOrDefault(_iId);
		}

		protected override Object CloneObject()
		{
			Material clone = (Material)base.CloneObject();
			clone.m_dictFloats = new Dictionary<int, float>(m_dictFloats);
			return clone;
		}
	}

	public static class Shader
	{
		public static int PropertyToID(string _strName)
		{
			return Animator.StringToHash(_strName);
		}
	}

	public class MeshRenderer : Component
	{
		private Material[] m_arSharedMaterials = new Material[0];

		/// <summary>
		/// The getter returns a copy, as the engine's does.
		/// </summary>
		public Material[] sharedMaterials
		{
			get => (Material[])m_arSharedMaterials.Clone();
			set => m_arSharedMaterials = (Material[])value.Clone();
		}
	}

	public class ParticleSystem : Component
	{
		public void Play()
		{
			Debug.Log($"ParticleSystem {name} plays at {transform.position}");
		}
	}

	#endregion

	#region Audio

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public static void PlayClipAtPoint(AudioClip _clip, Vector3 _v3Position)
		{
			Debug.Log($"AudioClip {_clip?.name} sounds at {_v3Position}");
		}
	}

	#endregion

	#region Math

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float _fX, float _fY, float _fZ)
		{
			x = _fX;
			y = _fY;
			z = _fZ;
		}

		public override string ToString()
		{
			return FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity => new Quaternion { w = 1f };
	}

	#endregion
}
