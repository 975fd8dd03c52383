using LB_Utility.Maths;
using LB_Utility.Unity;
using ELLEDEX.CameraSystem.Ingame;
using ELLEDEX.DataConditions;
using ELLEDEX.Database;
using ELLEDEX.Loca;
using ELLEDEX.PlayerProgression;
using ELLEDEX.PlayerProgression.Conditions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Config and data retrieval of dialogues for a scene/area.
	/// 
	/// ********
	/// When any involved player progression milestone's state changes
	/// - Another dialogue might be enabled or disabled, which is sent to Dialogue Speaker Highlight, and
	/// - Game Object might be enabled or disabled through state conditions.
	/// ********
	/// In addition to that:
	/// - If loading new Speaker Data (e.g. after a scene is loaded), the state of whether the 2 conditions List are fulfilled is evaluated once and stored in a local state.
	///	- If the loaded dialogue speaker is not active, it is not visible. Thus, it doesn't have to check/update any conditions - they are checked only when the game object becomes active.
	/// </summary>
	public class DialogueSpeaker : MonoBehaviour
	{
		/// <summary>
		/// Built with true; the list is only initialized event-based in CheckStateConditions, and
		/// OnDestroy disposes it only if bInitialized reports it was.
		/// </summary>
		[SerializeField] private ProgressionMilestoneDataConditionList m_stateConditions = new ProgressionMilestoneDataConditionList(true);
		[SerializeField] private DialogueSpeakerData_SO m_speakerDataSO;
		[SerializeField] private PresentationCameraHelper m_presentationCameraHelper;
		[SerializeField, Tooltip("These GameObjects are enabled/disabled depending on whether State Conditions are fulfilled.")]
		private GameObject[] m_arEnableObjectsByConditionState;
		[SerializeField] private DialogueSpeakerState_SO m_speakerStateSO;

		private bool m_bInitialized;
		private bool m_bHasAnyDialogue;
		private bool m_bStateConditionsFulfilled;
		/// <summary>
		/// Every condition list subscribed by this speaker; membership keeps one list from being
		/// initialized twice and limits disposal to lists this instance registered.
		/// </summary>
		private HashSet<GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass>> m_hashInitializedConditionLists;

		// First Encounter Dialogues are handled as a first-in-first-out (Queue)
		private Queue<DialogueFlow> m_queueFirstEncounterDialogues;
		/// <summary>
		/// Loop Dialogues whose loop conditions are currently met, in the order they became
		/// available; read in rotation by GetNextLoopDialogue.
		/// </summary>
		private List<DialogueFlow> m_liLoopDialogues;
		/// <summary>
		/// Rotation index into m_liLoopDialogues; it is not reset when the list is rebuilt, so
		/// GetNextLoopDialogue wraps it back into range first.
		/// </summary>
		private int m_iActiveLoopDialogue;

		public PresentationCameraHelper PresentationCameraHelper => m_presentationCameraHelper;
		/// <summary>
		/// Null while no speaker data is loaded.
		/// </summary>
		public string strSpeakerName => m_speakerDataSO?.SpeakerName.strGetLocalizedText();
		public bool bHasAnyDialogue => m_bHasAnyDialogue;
		public bool bStateConditionsFulfilled => m_bStateConditionsFulfilled;

		public delegate void DialogueFinishedEvent(List<DialogueFlow> _liDialogueFlows, bool _bIsFirstEncounterDialogue, GameObject _goInteractor);

		public event Action OnInitialized;
		public event Action<bool> OnHasAnyDialogueChanged;
		public event Action<bool> OnStateConditionsFulfilledStateChanged;
		public event DialogueFinishedEvent OnDialogueSequenceFinished;

		/// <summary>
		/// Changed only through the property setter so listeners hear about actual changes, not
		/// every recalculation.
		/// </summary>
		bool m_bHasFirstEncounterDialogue;
		public bool bHasFirstEncounterDialogue
		{
			get => m_bHasFirstEncounterDialogue;
			private set
			{
				if(value != m_bHasFirstEncounterDialogue)
				{
					m_bHasFirstEncounterDialogue = value;
					OnHasFirstEncounterDialogueChanged?.Invoke(m_bHasFirstEncounterDialogue);
				}
			}
		}
		public event Action<bool> OnHasFirstEncounterDialogueChanged;
		public event DialogueHandler.DialogueEvent OnDialogueFinished;

		#region MonoBehaviour
		private void OnDestroy()
		{
			// Clear events explicitly
			OnDialogueFinished = null;
			OnInitialized = null;
			OnHasFirstEncounterDialogueChanged = null;
			OnHasAnyDialogueChanged = null;
			OnDialogueSequenceFinished = null;
			OnStateConditionsFulfilledStateChanged = null;
			// Only an initialized list holds event subscriptions; skipping this check would
			// dispose a list that never subscribed.
			if(m_stateConditions != null && m_stateConditions.bInitialized)
			{
				m_stateConditions.DisableEventBasedConditionStateChange();
				m_stateConditions.Dispose();
			}
			// Also unsubscribes every first-encounter and loop condition list, so no callback
			// reaches a destroyed speaker.
			DisposeInitializedDialogueCondtions();
		}
		private void DisposeInitializedDialogueCondtions()
		{
			if(m_hashInitializedConditionLists != null)
			{
				// Disposes every registered list, then drops the set; a later
				// InitializeDialogueConditions starts a new one.
				foreach(GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass> progressionConditionList in m_hashInitializedConditionLists)
				{
					DisposeConditionList(progressionConditionList);
				}
				m_hashInitializedConditionLists = null;
			}
		}
		/// <summary>
		/// Disposes a single Condition List which have been previously added.
		/// </summary>
		/// <param name="_list"></param>
		private void DisposeAndRemoveInitializedConditionList(GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass> _list)
		{
			// Try to remove condition list and dispose only if removal was successful. This is done to only dispose condition lists, that were previously registered in this instance.
			if(m_hashInitializedConditionLists != null && m_hashInitializedConditionLists.Remove(_list))
			{
				// Reached only when the list was in the set, so a list is never disposed twice
				// through this path.
				DisposeConditionList(_list);
			}
		}
		private void DisposeConditionList(GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass> _list)
		{
			if(_list == null)
			{
				return;
			}
			_list.DisableEventBasedConditionStateChange();
			_list.Dispose();
		}

		/// <summary>
		/// Defers the first evaluation until the core scene initializer reports ready; no dialogue
		/// state is built before that unless loaded externally.
		/// </summary>
		private void Start()
		{
			// Wait for dynamically loaded scene's to be initialized before evaluating state
			OrderedInitializer<CoreSceneInitializer>.AddInitializedListener(CheckStateConditions);
		}
		#endregion

		#region Public API
		public void LoadSpeakerDataExternal(DialogueSpeakerData_SO _speakerDataSO)
		{
			m_speakerDataSO = _speakerDataSO;
		}

		/// <summary>
		/// Data first, then state: loading the state rebuilds dialogues right away.
		/// </summary>
		public void LoadSpeakerDataExternal(DialogueSpeakerData_SO _speakerDataSO, DialogueSpeakerState_SO _speakerStateSO)
		{
			LoadSpeakerDataExternal(_speakerDataSO);
			LoadSpeakerStateExternal(_speakerStateSO);
		}

		public void LoadSpeakerStateExternal(DialogueSpeakerState_SO _speakerStateSO)
		{
			m_speakerStateSO = _speakerStateSO;
			// Rebuilds immediately, disposing the old queue, loop list and condition
			// subscriptions.
			LoadDialogueState(true);
		}
		#endregion

		#region State conditions
		#region State evaluation
		/// <summary>
		/// Runs once after scene initialization. A null condition list counts as fulfilled, so the
		/// state objects are enabled.
		/// </summary>
		private void CheckStateConditions()
		{
			// Evaluate and store state condition list state.
			m_bStateConditionsFulfilled = m_stateConditions == null || m_stateConditions.bInitializeConditionsEventBased(ProgressionMilestoneDataConditionList.s_mockCheckTarget, StateConditionsChanged);

			// Apply state to targets
			EnableStateObjects(m_bStateConditionsFulfilled);

			// Set before loading dialogue so OnEnable and AddInitializedListener act on the
			// initialized path from here on.
			m_bInitialized = true;

			if(m_bStateConditionsFulfilled)
			{
				LoadDialogueState(true);
			}
			OnInitialized?.Invoke();
			// Listeners run once; later ones are invoked directly by AddInitializedListener.
			OnInitialized = null;
		}

		/// <summary>
		/// Runs the callback at once if initialization already happened, otherwise when
		/// CheckStateConditions runs; it never runs twice.
		/// </summary>
		public void AddInitializedListener(Action _onInitialized)
		{
			if(m_bInitialized)
			{
				_onInitialized?.Invoke();
			}
			else
			{
				OnInitialized += _onInitialized;
			}
		}

		/// <summary>
		/// Callback which is called when the state conditions' fulfilled state changes.
		/// </summary>
		/// <param name="_conditionList"></param>
		/// <param name="_bConditionsMet"></param>
		private void StateConditionsChanged(GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass> _conditionList, bool _bConditionsMet)
		{
			// Objects are toggled even while this component is inactive, so scene objects match
			// progress as soon as the level loads.
			m_bStateConditionsFulfilled = _bConditionsMet;

			// Don't wait for active state: Active ensures that there condition checks aren't checked - but we want them to initialize when the level is loaded, not when opening the panel first.
			EnableStateObjects(m_bStateConditionsFulfilled);
			// Dialogues are rebuilt only when conditions become fulfilled; on the false transition
			// the current dialogue lists stay as they are.
			if(m_bStateConditionsFulfilled)
			{
				LoadDialogueState(true);
			}
			OnStateConditionsFulfilledStateChanged?.Invoke(m_bStateConditionsFulfilled);
		}
		#endregion

		/// <summary>
		/// When continuing an old game again, Speaker may not get reinitialized and needs to be brought up to speed again.
		/// </summary>
		private void OnEnable()
		{
			// If initialized: Update state again now...
			if(m_bInitialized)
			{
				// Progress may have changed while disabled, so the whole dialogue state is rebuilt
				// from the save data.
				LoadDialogueState(true);
			}
			// Else: It will be updated when OrderedInitializer<CoreSceneInitializer> has finished.
		}
		#endregion

		#region First Encounter Dialogues
		/// <summary>
		/// Sorts each flow: unseen First Encounter Dialogues with met conditions go into the queue,
		/// unseen ones with unmet conditions get a watcher, and seen ones or flows without one are
		/// tried as Loop Dialogues. Pass true to discard the current state first, otherwise entries
		/// can be added twice.
		/// </summary>
		public void LoadDialogueState(bool _bReset = false)
		{
			if(_bReset)
			{
				DisposeDialogues();
			}

			if(m_speakerStateSO == null)
			{
				// With no state asset the speaker has no dialogue, but listeners still get the
				// updated flags.
				bUpdateHasAnyDialogue();
				return;
			}

			//	Dialogue state per Dialogue
			for(int i = 0; i < m_speakerStateSO.arDialogueFlows.Length; i++)
			{
				DialogueFlow dialogueFlow = m_speakerStateSO.arDialogueFlows[i];
				// A flow without a First Encounter Dialogue goes straight to the Loop Dialogue
				// check.
				bool bVisibleAsLoopDialogue = true;
				// First Encounter Dialogue at all?
				if(dialogueFlow.FirstEncounterDialogueSO != null)
				{
					// Initial evaluation:
					// a) Dialogue was already seen
					bVisibleAsLoopDialogue = ProgressionSaveData.bHasSeenFirstEncounterDialogue(dialogueFlow.FirstEncounterDialogueSO.strGuid);
					if(!bVisibleAsLoopDialogue)
					{
						// b) First Encounter Dialogue conditions are directly met
						//	Active First Encounter Dialogue will get callbacks, evaluate conditions, transition to Loop Dialogue state if seen or enqueue again after state change
						if(dialogueFlow.bFirstEncounterDialogueConditionsMet())
						{
							// No state update per item; the update at the end of the loop covers
							// all of them.
							QueueFirstEncounterDialogue(dialogueFlow, false);
						}
						// c) First Encounter Dialogue conditions are not met
						//	Initialize conditions
						else
						{
							// Once met, the watcher is disposed and dropped from the set before
							// queueing, so it fires once. The flow stays out of the loop list
							// until its First Encounter Dialogue is finished.
							InitializeDialogueConditions(dialogueFlow.FirstEncounterDialogueConditions, (_conditionList, _bConditionsMet) =>
							{
								if(_bConditionsMet)
								{
									DisposeConditionList(_conditionList);
									m_hashInitializedConditionLists.Remove(dialogueFlow.FirstEncounterDialogueConditions);
									QueueFirstEncounterDialogue(dialogueFlow);
								}
							});
						}
					}
				}
				// Loop Dialogue?
				if(bVisibleAsLoopDialogue)
				{
					TryAddLoopDialogue(dialogueFlow);
				}
			}
			bUpdateHasAnyDialogue();
		}

		private void QueueFirstEncounterDialogue(DialogueFlow _dialogueFlow, bool _bUpdateState = true)
		{
			// Queue and list are created lazily; null and empty both mean no dialogue.
			m_queueFirstEncounterDialogues ??= new Queue<DialogueFlow>();
			m_queueFirstEncounterDialogues.Enqueue(_dialogueFlow);
			if(_bUpdateState)
			{
				bUpdateHasAnyDialogue();
			}
		}

		private void DisposeDialogues()
		{
			m_queueFirstEncounterDialogues = null;
			m_liLoopDialogues = null;
			DisposeInitializedDialogueCondtions();
		}

		/// <summary>
		/// Flows without a Loop Dialogue are ignored. Either way the loop conditions are watched: a
		/// listed entry is removed when they fail, an unlisted one is added once they hold.
		/// </summary>
		private void TryAddLoopDialogue(DialogueFlow _dialogueFlow)
		{
			if(_dialogueFlow.LoopDialogueSO == null)
			{
				return;
			}
			// Each path registers the same condition list, so a flow gets only one watcher; the
			// second registration is ignored by the set.
			bool bLoopConditionsAlreadyMet = _dialogueFlow.bLoopDialogueConditionsMet();
			if(bLoopConditionsAlreadyMet)
			{
				// Add to Loop Dialogues and watch for the loop conditions to no longer be met
				m_liLoopDialogues ??= new List<DialogueFlow>();
				m_liLoopDialogues.Add(_dialogueFlow);

				InitializeDialogueConditions(_dialogueFlow.LoopDialogueConditions, (conditionlist, bConditionsMet) => LoopDialogueConditionChanged(_dialogueFlow, conditionlist, bConditionsMet));
			}
			else
			{		
				// Wait for dialogue loop conditions to be met
				InitializeDialogueConditions(_dialogueFlow.LoopDialogueConditions, (conditionlist, bConditionsMet) => AddLoopDialogueAgain(_dialogueFlow, conditionlist, bConditionsMet));
			}
		}

		private void LoopDialogueConditionChanged(DialogueFlow _dialogueFlow, GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass> _conditionList, bool _bConditionsMet)
		{
			if(!_bConditionsMet)
			{
				// Remove Loop Dialogue after its loop conditions are no longer met
				DisposeAndRemoveInitializedConditionList(_conditionList);

				// After removal m_iActiveLoopDialogue may point past the end; GetNextLoopDialogue
				// wraps it back into range.
				m_liLoopDialogues.Remove(_dialogueFlow);
				// Watch for the loop conditions to be met again
				InitializeDialogueConditions(_dialogueFlow.LoopDialogueConditions, (conditionlist, bConditionsMet) => AddLoopDialogueAgain(_dialogueFlow, conditionlist, bConditionsMet));
				bUpdateHasAnyDialogue();
			}
		}

		private void AddLoopDialogueAgain(DialogueFlow _dialogueFlow, GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass> _conditionList, bool _bConditionsMet)
		{
			if(_bConditionsMet)
			{
				// Add to Loop Dialogues again after dialogue loop conditions have been met
				DisposeAndRemoveInitializedConditionList(_conditionList);

				m_liLoopDialogues ??= new List<DialogueFlow>();
				m_liLoopDialogues.Add(_dialogueFlow);
				// Watch for the loop conditions to no longer be met
				InitializeDialogueConditions(_dialogueFlow.LoopDialogueConditions, (conditionlist, bConditionsMet) => LoopDialogueConditionChanged(_dialogueFlow, conditionlist, bConditionsMet));
				bUpdateHasAnyDialogue();
			}
		}

		private void InitializeDialogueConditions(ProgressionMilestoneDataConditionList _conditionList, GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass>.EventBasedConditionsChangedEvent _changedCallback)
		{
			m_hashInitializedConditionLists ??= new HashSet<GenericDataConditionList<IProgressionMilestoneDataCondition, PlayerProgressionConditionMockClass>>();
			// The set decides ownership: a list already registered keeps its first callback.
			if(!m_hashInitializedConditionLists.Add(_conditionList))
			{
				// Already initialized
				return;
			}
			// A null list counts as unconditionally met and has nothing to watch.
			_conditionList?.bInitializeConditionsEventBased(_changedCallback);
		}
		#endregion

		#region Dialogue Handling
		/// <summary>
		/// Get next First Encounter Dialogues (they may be invisible via false conditions, or which aren't valid - simply not existing any more)
		/// </summary>
		/// <param name="_liDialogues"></param>
		/// <returns></returns>
		internal bool bGetNextFirstEncounterDialogues(List<DialogueFlow> _liDialogues)
		{
			// Drains the whole queue at once, so all pending First Encounter Dialogues play as one
			// sequence. Returns true even if every entry was null.
			if(m_queueFirstEncounterDialogues == null || m_queueFirstEncounterDialogues.Count == 0)
			{
				return false;
			}

			while(m_queueFirstEncounterDialogues.Count > 0)
			{
				// Remove First Encounter Dialogue from Queue
				DialogueFlow firstEncounterDialogue = m_queueFirstEncounterDialogues.Dequeue();
				if(firstEncounterDialogue != null)
				{
					_liDialogues.Add(firstEncounterDialogue);
				}
			}

			return true;
		}

		/// <summary>
		/// Get the Loop Dialogue at the active index and advance the index, starting at 0 again after the last one.
		/// </summary>
		/// <returns></returns>
		internal DialogueFlow GetNextLoopDialogue()
		{
			// Example: with 3 Loop Dialogues the index goes 0, 1, 2, 0.
			if(m_liLoopDialogues != null && m_liLoopDialogues.Count > 0)
			{
				// The list may have shrunk since the last call.
				MathHelper.ModifyZeroBasedIndex(ref m_iActiveLoopDialogue, 0, m_liLoopDialogues.Count);
				DialogueFlow loopDialogue = m_liLoopDialogues[m_iActiveLoopDialogue];
				// Start at 0 again if max was reached
				MathHelper.ModifyZeroBasedIndex(ref m_iActiveLoopDialogue, 1, m_liLoopDialogues.Count);
				return loopDialogue;
			}
			return null;
		}

		/// <summary>
		/// Marks the First Encounter Dialogue as seen before its finished events run, so anything
		/// they trigger already sees it as seen.
		/// </summary>
		internal void FinishDialogue(Dialogue_SO _dialogueSO, bool _bIsFirstEncounterDialogue, GameObject _goInteractor)
		{
			if(_bIsFirstEncounterDialogue)
			{
				MarkFirstEncounterDialogueAsSeen(_dialogueSO);
			}
			if(_dialogueSO.arDialogueFinishedEvents != null)
			{
				for(int i = 0; i < _dialogueSO.arDialogueFinishedEvents.Length; i++)
				{
					// The speaker's GameObject is the activation source, with no target.
					_dialogueSO.arDialogueFinishedEvents[i].OnActivation(gameObject, null);
				}
			}

			OnDialogueFinished?.Invoke(_dialogueSO, _goInteractor);
		}

		internal void FinishDialogueSequence(List<DialogueFlow> _liDialogueFlows, bool _bIsFirstEncounterDialogue, GameObject _goInteractor)
		{
			if(_liDialogueFlows == null || _liDialogueFlows.Count == 0)
			{
				return;
			}

			for(int i = 0; i < _liDialogueFlows.Count; i++)
			{
				DialogueFlow dialogueFlow = _liDialogueFlows[i];

				// Skips flows without a dialogue of the kind just played.
				if((_bIsFirstEncounterDialogue ? dialogueFlow.FirstEncounterDialogueSO : dialogueFlow.LoopDialogueSO) == null)
				{
					continue;
				}
				if(_bIsFirstEncounterDialogue)
				{
					// A finished First Encounter Dialogue now enters the Loop Dialogue rotation if
					// the flow has one.
					TryAddLoopDialogue(dialogueFlow);
				}
			}

			// Recalculates after bGetNextFirstEncounterDialogues emptied the queue, so the
			// first-encounter flag clears here.
			bUpdateHasAnyDialogue();
			OnDialogueSequenceFinished?.Invoke(_liDialogueFlows, _bIsFirstEncounterDialogue, _goInteractor);
		}

		internal void EncounterDialogueSpeaker()
		{
			if(m_speakerDataSO != null)
			{
				// The log is written only when this call records the encounter.
				if(ProgressionSaveData.bEncounterDialogueSpeaker(m_speakerDataSO.strGuid))
				{
					DebugHelper.Log("Encountered Dialogue Speaker " + m_speakerDataSO.name, LogPrefix.Dialogue, null);
				}
			}
		}

		/// <summary>
		/// Mark this dialogue as seen.
		/// </summary>
		/// <param name="_dialogueSO"></param>
		private static void MarkFirstEncounterDialogueAsSeen(Dialogue_SO _dialogueSO)
		{
			// The log is written only when this call marks the dialogue as seen.
			if(ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(_dialogueSO.strGuid))
			{
				DebugHelper.Log("Seen First Encounter Dialogue " + _dialogueSO.name, LogPrefix.Dialogue, null);
			}
		}
		#endregion

		#region Debug Commands
		private void ClearSeenDialoguesAndReset()
		{
			foreach(DialogueFlow dialogueFlow in m_speakerStateSO.arDialogueFlows)
			{
				ProgressionSaveData.RemoveSeenFirstEncounterDialogue(dialogueFlow.FirstEncounterDialogueSO?.strGuid);
			}
			// Rebuilds so cleared dialogues are queued again as First Encounter Dialogues.
			LoadDialogueState(true);
		}
		#endregion

		#region Helper
		private void EnableStateObjects(bool _bEnable)
		{
			for(int i = 0; i < m_arEnableObjectsByConditionState.Length; i++)
			{
				GameObject enabledObject = m_arEnableObjectsByConditionState[i];
				if(enabledObject != null)
				{
					enabledObject.SetActive(_bEnable);
				}
			}
		}

		/// <summary>
		/// Returns true only when the "any dialogue" flag changed; the first-encounter flag raises
		/// its own event through its setter.
		/// </summary>
		private bool bUpdateHasAnyDialogue()
		{
			bHasFirstEncounterDialogue = m_queueFirstEncounterDialogues != null && m_queueFirstEncounterDialogues.Count > 0;
			bool bNewHasAnyDialogue = bHasFirstEncounterDialogue || (m_liLoopDialogues != null && m_liLoopDialogues.Count > 0);
			if(m_bHasAnyDialogue != bNewHasAnyDialogue)
			{
				m_bHasAnyDialogue = bNewHasAnyDialogue;
				OnHasAnyDialogueChanged?.Invoke(m_bHasAnyDialogue);
				return true;
			}
			return false;
		}
		#endregion
	}
}
