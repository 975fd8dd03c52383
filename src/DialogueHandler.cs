/*
 * Runs the start and end of dialogue sequences through static state that every caller shares.
 * Starting sets dialogue mode, which pushes the dialogue controller rule set for all players, and
 * can focus the camera on the speaker and enter camera presentation before gathering the speaker's
 * dialogue flows and raising the sequence-start event. Each finished dialogue is reported through
 * FinishDialogue. FinishDialogueSequence then leaves presentation, resets the focus, hands the
 * flows back to the speaker, raises the finish event and clears the per-sequence fields before
 * dialogue mode is switched off. Because that state sits in single static fields, it describes one
 * sequence at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LB_Utility;
using LB_Utility.Singletons;
using LB_Utility.Unity;
using LB_Utility.Unity.EventManager;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.GenericGameEvents;
using UnityEngine;


namespace ELLEDEX.DialogueSystem
{
	/// <summary>
	/// Handles starting and finishing dialogue as well as dialogue related events.
	/// Settings pushing and removing different control map rule sets for all assigned players.
	/// </summary>
	public static class DialogueHandler
	{
		#region Events

		/// <summary>
		/// Signature for per-dialogue notifications: the finished Dialogue_SO and the interactor
		/// stored when the sequence started.
		/// </summary>
		public delegate void DialogueEvent(Dialogue_SO _dialogueSO, GameObject _goInteractor);

		/// <summary>
		/// Raised by FinishDialogue once the speaker has processed that dialogue, so it fires once
		/// for each dialogue rather than once for the whole sequence.
		/// </summary>
		public static event DialogueEvent	OnDialogueFinished;

		public delegate void DialogueSequenceEvent(DialogueSequenceData _dialogueSequenceData);

		/// <summary>
		/// Raised from StartDialogueInternal only when at least one flow was gathered. An empty
		/// sequence raises nothing, yet dialogue mode stays on.
		/// </summary>
		public static event DialogueSequenceEvent	OnDialogueSequenceStarted;

		/// <summary>
		/// Raised at the end of StartDialogue after the presentation event is triggered. On the
		/// presentation path the sequence itself may not have started yet.
		/// </summary>
		public static event Action					OnDialogueTransitionStarted;
		
		/// <summary>
		/// Raised in FinishDialogueInternal before the sequence data is reset to null, so listeners
		/// still receive the data.
		/// </summary>
		public static event DialogueSequenceEvent	OnDialogueSequenceFinished;

		public delegate void DialogueModeEvent(bool _bIsInDialogue);

		/// <summary>
		/// Called when <see cref="bIsInDialogueMode" /> has been changed.
		/// </summary>
		public static event DialogueModeEvent OnIsInDialogueChanged;

		#endregion // Events

		/************************************************************************************************************************/

		#region Fields

		private static GameObject			s_goActiveDialogueInteractor;
		/// <summary>
		/// Built fresh for every sequence in StartDialogueInternal and set to null after the finish
		/// event. It stays set if the finish step throws before that point.
		/// </summary>
		private static DialogueSequenceData	s_activeDialogueSequenceData;

		/// <summary>
		/// Helper array to store dialogue flows for async loading.
		/// </summary>
		private static List<DialogueFlow> s_liActiveDialogueFlows;
		
		/// <summary>
		/// Is the active dialogue a first encounter dialogue?
		/// </summary>
		private static bool s_bIsActiveDialogueFirstEncounter	= false;

		/// <summary>
		/// Backing field for bIsInDialogueMode. ClearStatics writes it directly, which bypasses the
		/// setter, so clearing pops no rule set.
		/// </summary>
		private static bool s_bIsInDialogueMode	= false;

		/// <summary>
		/// Is the active dialogue forced to trigger? Contrary to dialogue speaker's interactions.
		/// </summary>
		private static bool s_bIsActiveDialogueForced = false;
		/// <summary>
		/// Written only by the two public overloads that take no bool. It is used both to focus on
		/// the speaker and, with null targets, to reset the focus when the sequence finishes; the
		/// bool overload keeps whatever value is already here.
		/// </summary>
		private static SetCameraFocusEvent.CameraFocusData s_cameraFocusData;

		/// <summary>
		/// Passed to EnterCameraPresentationModeEvent as the faded-in callback, and set to null
		/// again by FinishDialogueInternal.
		/// </summary>
		private static Action s_startPresentationCamFadedInEvent;
		/// <summary>
		/// Invoked first in FinishDialogueInternal, before any camera or speaker work, then set to
		/// null.
		/// </summary>
		private static Action s_stopPresentationCamFadedInEvent;

		#endregion // Fields

		/************************************************************************************************************************/

		#region Properties

		/// <summary>
		/// True if the game is running a dialogue.
		/// </summary>
		public static bool bIsInDialogueMode
		{
			get => s_bIsInDialogueMode;
			private set
			{
				// This guard keeps pushes and pops paired: setting true twice, as the forced path
				// and StartDialogue both do, pushes the Dialogue rule set only once.
				if(value == s_bIsInDialogueMode)
					return;

				s_bIsInDialogueMode	= value;
				// Runs the input changes before outside listeners hear about the new mode.
				OnDialogueModeChangedInternal();
				OnIsInDialogueChanged?.Invoke(s_bIsInDialogueMode);
			}
		}

		#endregion // Properties

		/************************************************************************************************************************/

		public static void ClearStatics()
		{
			// Clears handlers and per-dialogue state between sessions, dialogue mode included. The
			// camera focus data, the camera focus flag and the sequence data are left as they are.
			OnDialogueSequenceStarted		= null;
			OnDialogueTransitionStarted		= null;
			OnDialogueFinished				= null;
			OnDialogueSequenceFinished		= null;
			OnIsInDialogueChanged			= null;
			s_goActiveDialogueInteractor	= null;
			s_bIsActiveDialogueFirstEncounter = false;
			s_bIsActiveDialogueForced = false;
			s_bIsInDialogueMode				= false;
			s_liActiveDialogueFlows			= null;
			s_startPresentationCamFadedInEvent = null;
			s_stopPresentationCamFadedInEvent = null;
		}

		/************************************************************************************************************************/

		#region Start

		/// <summary>
		/// Used to trigger dialogue by code. E.g. as scripted events.
		/// </summary>
		public static void StartForcedDialogue(DialogueSpeaker _dialogueSpeaker, GameObject _goInteractor, SetCameraFocusEvent.CameraFocusData _cameraFocusEventData,
			Action _startCamPresentationFadedInEvent = null, Action _stopCamPresentationFadedInEvent = null, bool _bEnableCameraPresentation = true,
			GameEventTimeline _finishDialogueTimeline = null)
		{
			s_cameraFocusData = _cameraFocusEventData;
			// Passes true for the camera focus flag, which selects the bool overload below, so the
			// given focus data is used both on start and on reset.
			StartForcedDialogue(_dialogueSpeaker, _goInteractor, true, _startCamPresentationFadedInEvent, _stopCamPresentationFadedInEvent,
				_bEnableCameraPresentation, _finishDialogueTimeline);
		}

		/// <summary>
		/// Used to trigger dialogue by code. E.g. as scripted events.
		/// </summary>
		public static void StartForcedDialogue(DialogueSpeaker _dialogueSpeaker, GameObject _goInteractor,
			Action _onCamPresentationTransitionFadedIn = null, Action _stopCamPresentationFadedInEvent = null, bool _bEnableCameraPresentation = true,
			GameEventTimeline _finishDialogueTimeline = null)
		{
			// Replaces any earlier focus data with a fixed default before delegating with the
			// focus flag on.
			s_cameraFocusData = new SetCameraFocusEvent.CameraFocusData(1, 9, 1);
			StartForcedDialogue(_dialogueSpeaker, _goInteractor, true, _onCamPresentationTransitionFadedIn, _stopCamPresentationFadedInEvent,
				_bEnableCameraPresentation, _finishDialogueTimeline);
		}

		/// <summary>
		/// Only the forced-start path writes this. FinishDialogueInternal reads it for every
		/// sequence to decide whether to reset the camera focus.
		/// </summary>
		private static bool s_bForcedDialogueEnableCameraFocusEvent = true;

		/// <summary>
		/// Used to trigger dialogue by code. E.g. as scripted events.
		/// </summary>
		/// <param name="_bEnableCameraFocusEvent">If true, the dialogue will reset the camera focus after the dialogue finishes. Usually overwrites any other camera focus data that might be active.</param>
		public static void StartForcedDialogue(DialogueSpeaker _dialogueSpeaker, GameObject _goInteractor, bool _bEnableCameraFocusEvent,
											   Action _startCamPresentationFadedInEvent = null, Action _stopCamPresentationFadedInEvent = null,
											   bool _bEnableCameraPresentation = true, GameEventTimeline _finishDialogueTimeline = null)
		{
			// Ignores the request while any dialogue is running, so a forced start never
			// interrupts or nests in another one.
			if(bIsInDialogueMode == true)
				return;

			s_bIsActiveDialogueForced = true;
			s_bForcedDialogueEnableCameraFocusEvent = _bEnableCameraFocusEvent;
			// Entering the mode here pushes the dialogue controls during the one-second focus
			// delay as well.
			bIsInDialogueMode = true;

			if(s_bEnableDialogueCameraTransitions == true && s_bForcedDialogueEnableCameraFocusEvent == true)
			{
				// Focuses the camera on the speaker first; the coroutine then waits one second
				// before the dialogue itself starts.
				UnityEventManager<GeneralGameEvent>.Instance.TriggerEvent(new SetCameraFocusEvent(_dialogueSpeaker.gameObject, _dialogueSpeaker.transform, s_cameraFocusData));

				Coroutiner.Instance.StartCoroutine(coroStartDialogueAfterDelay(_dialogueSpeaker, 1f, _goInteractor, 
					_startCamPresentationFadedInEvent, _stopCamPresentationFadedInEvent, _bEnableCameraPresentation, _finishDialogueTimeline));
			}
			else
			{
				StartDialogue(_dialogueSpeaker, _goInteractor, _startCamPresentationFadedInEvent, _stopCamPresentationFadedInEvent,
					_bEnableCameraPresentation, _finishDialogueTimeline);
			}
		}

		/// <summary>
		/// Runs on the shared Coroutiner instance, so the delayed start does not depend on any
		/// speaker object staying active.
		/// </summary>
		private static IEnumerator coroStartDialogueAfterDelay(DialogueSpeaker _dialogueSpeaker, float _fDelay, GameObject _goInteractor,
					Action _startCamPresentationFadedInEvent = null, Action _stopCamPresentationFadedInEvent = null, bool _bEnableCameraPresentation = true, GameEventTimeline _finishDialogueTimeline = null)
		{
			yield return new WaitForSeconds(_fDelay);
			
			StartDialogue(_dialogueSpeaker, _goInteractor, _startCamPresentationFadedInEvent, _stopCamPresentationFadedInEvent, _bEnableCameraPresentation, _finishDialogueTimeline);
		}

		internal static void StartDialogue(DialogueSpeaker _dialogueSpeaker, GameObject _goInteractor,
			Action _startCamPresentationFadedInEvent = null, Action _stopCamPresentationFadedInEvent = null, bool _bEnableCameraPresentation = true,
			GameEventTimeline _finishDialogueTimeline = null)
		{
			// Stores the interactor and the callbacks before anything else, because FinishDialogue
			// and FinishDialogueInternal read them later from these fields.
			s_goActiveDialogueInteractor = _goInteractor;
			s_startPresentationCamFadedInEvent = _startCamPresentationFadedInEvent;
			s_stopPresentationCamFadedInEvent = _stopCamPresentationFadedInEvent;
			bIsInDialogueMode = true;

			if(s_bEnableDialogueCameraTransitions && _bEnableCameraPresentation)
			{
				// The flows are only gathered once the presentation event invokes the second
				// callback. The start-faded-in callback goes along unchanged.
				UnityEventManager<GeneralGameEvent>.Instance.TriggerEvent(new EnterCameraPresentationModeEvent(s_startPresentationCamFadedInEvent, () 
				=> 
				{ 
					StartDialogueInternal(_dialogueSpeaker, _finishDialogueTimeline); 
				}, _dialogueSpeaker.PresentationCameraHelper.gameObject));
			}
			else
			{
				StartDialogueInternal(_dialogueSpeaker, _finishDialogueTimeline);
			}

			OnDialogueTransitionStarted?.Invoke();
		}

		// This is split into multiple steps, to set the UI first to do not state-signal until the UI is set up.
		internal static void StartDialogueInternal(DialogueSpeaker _dialogueSpeaker,
			GameEventTimeline _finishDialogueTimeline = null)
		{
			// Lets the speaker record the encounter before its first-encounter and loop dialogues
			// are requested.
			_dialogueSpeaker.EncounterDialogueSpeaker();

			// initialize flow data

			s_liActiveDialogueFlows ??= new();

			// The shared list is emptied only by FinishDialogueInternal, so a new sequence starts
			// from whatever the last finish left in it.
			s_bIsActiveDialogueFirstEncounter = _dialogueSpeaker.bGetNextFirstEncounterDialogues(s_liActiveDialogueFlows);

			// Loop dialogue is the fallback: a first encounter uses only the flows the speaker
			// supplied, otherwise one loop flow is added if the speaker has one.
			if(s_bIsActiveDialogueFirstEncounter == false)
			{
				DialogueFlow nextLoopDialogue = _dialogueSpeaker.GetNextLoopDialogue();

				if(nextLoopDialogue != null)
				{
					s_liActiveDialogueFlows.Add(nextLoopDialogue);
				}
			}

			// The sequence data holds the same list instance as s_liActiveDialogueFlows, not a
			// copy of it.
			s_activeDialogueSequenceData = new(_dialogueSpeaker, s_liActiveDialogueFlows, s_bIsActiveDialogueFirstEncounter, s_goActiveDialogueInteractor, _finishDialogueTimeline);

			if(s_liActiveDialogueFlows.Count > 0)
			{
				DebugHelper.Log($"{_dialogueSpeaker.name} start dialogue sequence.", LogPrefix.Default_Monologue);
				OnDialogueSequenceStarted?.Invoke(s_activeDialogueSequenceData);
			}
		}

		#endregion // Start

		/************************************************************************************************************************/

		#region Finish
		
		public static void FinishDialogue(Dialogue_SO _dialogue, DialogueSpeaker _dialogueSpeaker, bool _bIsFirstEncounterDialogue)
		{
			// Reports one finished Dialogue_SO; it leaves dialogue mode and the sequence state
			// untouched.
			DebugHelper.Log($"Finished {_dialogue.name}.", LogPrefix.Default_Monologue);
			_dialogueSpeaker.FinishDialogue(_dialogue, _bIsFirstEncounterDialogue, s_goActiveDialogueInteractor);
			OnDialogueFinished?.Invoke(_dialogue, s_goActiveDialogueInteractor);
		}

		/// <summary>
		/// With transitions on, both steps run as callbacks of the stop-presentation event:
		/// finishing first, then leaving dialogue mode. Without transitions, they run at once in
		/// that same order.
		/// </summary>
		public static void FinishDialogueSequence(DialogueSpeaker _dialogueSpeaker, bool _bStopCameraPresentation = true)
		{
			if(s_bEnableDialogueCameraTransitions && _bStopCameraPresentation)
			{
				UnityEventManager<GeneralGameEvent>.Instance.TriggerEvent(new StopCameraPresentationModeEvent (() 
					=> 
				{ 
					FinishDialogueInternal(_dialogueSpeaker); 
				}, () => 
				{ 
					StopStateStartInternal(); 
				}, _dialogueSpeaker.PresentationCameraHelper?.gameObject));
			}
			else
			{
				FinishDialogueInternal(_dialogueSpeaker);
				StopStateStartInternal();
			}
		}
		
		// splitted into multiple steps, to set the UI first to do not state-signal until the UI is set up
		internal static void FinishDialogueInternal(DialogueSpeaker _dialogueSpeaker)
		{
			// Runs before the try block, so an exception thrown here skips the cleanup below.
			s_stopPresentationCamFadedInEvent?.Invoke();
			
			// Exceptions from the camera event, the speaker or finish listeners are logged, and
			// the cleanup after the catch still runs.
			try
			{
				if(s_bEnableDialogueCameraTransitions && s_bForcedDialogueEnableCameraFocusEvent == true)
				{
					// Null targets combined with the stored focus data reset the camera focus set
					// at the start.
					UnityEventManager<GeneralGameEvent>.Instance.TriggerEvent(new SetCameraFocusEvent(null, null, s_cameraFocusData));
				}

				_dialogueSpeaker.FinishDialogueSequence(s_liActiveDialogueFlows, s_bIsActiveDialogueFirstEncounter, s_goActiveDialogueInteractor);

				OnDialogueSequenceFinished?.Invoke(s_activeDialogueSequenceData);
				s_activeDialogueSequenceData = null;
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}

			// This clears the list that s_activeDialogueSequenceData shared, so anyone still
			// holding that data afterwards sees no flows.
			s_liActiveDialogueFlows.Clear();
			s_goActiveDialogueInteractor		= null;
			s_bIsActiveDialogueFirstEncounter	= false;
			s_startPresentationCamFadedInEvent	= null;
			s_stopPresentationCamFadedInEvent	= null;
		}

		/// <summary>
		/// Turning the mode off pops the Dialogue rule set and closes the interactive UI through
		/// the setter. It also clears the forced flag.
		/// </summary>
		internal static void StopStateStartInternal()
		{
			bIsInDialogueMode				= false;
			s_bIsActiveDialogueForced		= false;
		}

		#endregion // Finish

		/************************************************************************************************************************/

		#region Events

		public static bool s_bEnableDialogueCameraTransitions = true;

		/// <summary>
		/// Push and pop are mirrored: on entry the UI is opened before the Dialogue rule set is
		/// pushed, and on exit the rule set is popped before the UI is closed.
		/// </summary>
		private static void OnDialogueModeChangedInternal()
		{
			if(bIsInDialogueMode == true)
			{
				EntityPossessionManager.Instance.OnInteractiveUIOpened();
				EntityPossessionManager.Instance.PushControllerMapRuleSetAllPlayers(InputUtils.ControllerMapRuleSet.Dialogue);
			}
			else
			{
				EntityPossessionManager.Instance.PopControllerMapRuleSetAllPlayers(InputUtils.ControllerMapRuleSet.Dialogue);
				EntityPossessionManager.Instance.OnInteractiveUIClosed();
			}
		}

		#endregion // Events

		/************************************************************************************************************************/
	}
}
