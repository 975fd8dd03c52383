/*
 * Plays serialized game events in order on a coroutine, waiting each event's delay before
 * activating it with the interactor, and calls the finish callback after the last.
 */
using System;
using System.Collections;
using LB_Utility;
using UnityEngine;

namespace ELLEDEX.GenericGameEvents
{
	/// <summary>
	/// Game events played one after another, each after its delay.
	/// </summary>
	[Serializable]
	public class GameEventTimeline
	{
		[Serializable]
		public class TimelineEvent
		{
			[SerializeField, Min(0f)] private float m_fDelay;
			[SerializeReference] private GenericGameEventBase m_gameEvent;

			public float fDelay => m_fDelay;
			public GenericGameEventBase GameEvent => m_gameEvent;
		}

		[SerializeField] private TimelineEvent[] m_arTimelineEvents;

		/// <summary>
		/// Plays the events in order, then calls _onFinished.
		/// </summary>
		public void Play(GameObject _goInteractor, Action _onFinished = null)
		{
			Coroutiner.Instance.StartCoroutine(coroPlay(_goInteractor, _onFinished));
		}

		private IEnumerator coroPlay(GameObject _goInteractor, Action _onFinished)
		{
			for(int i = 0; i < m_arTimelineEvents.Length; i++)
			{
				TimelineEvent timelineEvent = m_arTimelineEvents[i];
				// A zero delay activates the event in the same frame as the one before it, with no
				// wait.
				if(timelineEvent.fDelay > 0f)
				{
					yield return new WaitForSeconds(timelineEvent.fDelay);
				}
				// An empty event slot is skipped, but its delay is still waited.
				timelineEvent.GameEvent?.OnActivation(_goInteractor);
			}
			_onFinished?.Invoke();
		}
	}
}
