/*
 * Tests what starts, follows or reacts to dialogue outside a plain talk: ForceDialogueGameEvent
 * with and without camera focus, ForcedDialogueTrigger, DialogueFinishedEventInvoker,
 * MarkDialogueAsSeenGameEvent and SetDialogueSpeakerStateGameEvent. Each test loads a
 * DialogueScene and wires private fields by name through Host.SetField. Events made by arRecord
 * write "name:interactor" into m_liLog, so a test can assert which events ran, in what order and
 * for whom.
 */
using System.Collections.Generic;
using ELLEDEX.DialogueSystem;
using ELLEDEX.Examples;
using ELLEDEX.GenericGameEvents;
using ELLEDEX.GenericSceneObjects;
using ELLEDEX.PlayerProgression;
using UnityEngine;
using Xunit;

namespace ELLEDEX.Tests
{
	public class ForcedDialogueTests : SceneTest
	{
		/// <summary>
		/// xUnit makes a new instance of the class for each test, so this log starts empty every
		/// time.
		/// </summary>
		private readonly List<string> m_liLog = new();

		private class RecordEvent : GenericGameEventBase
		{
			public List<string> m_liLog;
			public string m_strName;

			public override void OnActivation(GameObject _goInteractor, GameObject _goEventOwner = null)
			{
				// A null interactor leaves nothing after the colon, which is the "done:" entry the
				// invoker cases expect from InvokeExternal.
				m_liLog.Add($"{m_strName}:{_goInteractor?.name}");
			}
		}

		private GenericGameEventBase[] arRecord(string _strName)
		{
			return new GenericGameEventBase[] { new RecordEvent { m_liLog = m_liLog, m_strName = _strName } };
		}

		/// <summary>
		/// Passing null for _arFadeInEvents leaves the event with no fade-in events at all.
		/// </summary>
		private static ForceDialogueGameEvent ForceEvent(DialogueSpeaker _speaker, bool _bCameraFocus, GenericGameEventBase[] _arFadeInEvents = null)
		{
			ForceDialogueGameEvent forceEvent = new();
			Host.SetField(forceEvent, "m_dialogueSpeaker", _speaker);
			Host.SetField(forceEvent, "m_bEnableCameraFocusEvent", _bCameraFocus);
			Host.SetField(forceEvent, "m_arEventsOnTransitionFadeIn", _arFadeInEvents);
			return forceEvent;
		}

		[Fact]
		public void ForceDialogueEventFocusesCameraAndRunsEventsAndTimelineInOrder()
		{
			DialogueScene scene = DialogueScene.Load();
			GameEventTimeline.TimelineEvent timelineEvent = new();
			Host.SetField(timelineEvent, "m_fDelay", 0.5f);
			Host.SetField(timelineEvent, "m_gameEvent", arRecord("finish")[0]);
			GameEventTimeline timeline = new();
			Host.SetField(timeline, "m_arTimelineEvents", new[] { timelineEvent });
			ForceDialogueGameEvent forceEvent = ForceEvent(scene.Speaker, true, arRecord("fadein"));
			Host.SetField(forceEvent, "m_fCameraAnchorSmoothTime", 2f);
			Host.SetField(forceEvent, "m_fCameraFieldOfView", 7f);
			Host.SetField(forceEvent, "m_fZoomSmoothTime", 3f);
			Host.SetField(forceEvent, "m_arEventsOnStopTransitionFadeIn", arRecord("stop"));
			Host.SetField(forceEvent, "m_dialogueFinishTimeline", timeline);

			// The camera focus target and focus data are already set when activation returns,
			// before any frame runs.
			forceEvent.OnActivation(scene.Player.gameObject);
			Assert.Same(scene.Speaker.transform, scene.CameraController.tFocusTarget);
			Assert.Equal(new SetCameraFocusEvent.CameraFocusData(2f, 7f, 3f), scene.CameraController.CameraFocusData);
			scene.RunFrames(11);
			Assert.Equal(new[] { "fadein:Player" }, m_liLog);

			// Two continues end the dialogue; the log still holds only the fade-in entry, so the
			// finish timeline and stop events have not run yet.
			scene.DialogueUI.ContinueDialogue();
			scene.DialogueUI.ContinueDialogue();
			Assert.False(scene.DialogueUI.bIsVisible);
			Assert.Single(m_liLog);

			// Once the frames run, the timeline's event with its 0.5 delay logs before the
			// stop-transition event, both with the player as interactor, and dialogue mode is
			// over.
			scene.RunFrames(6);
			Assert.Equal(new[] { "fadein:Player", "finish:Player", "stop:Player" }, m_liLog);
			Assert.False(DialogueHandler.bIsInDialogueMode);
		}

		[Fact]
		public void ForcedDialogueWithCameraFocusStartsOnlyAfterOneSecond()
		{
			DialogueScene scene = DialogueScene.Load();

			ForceEvent(scene.Speaker, true).OnActivation(scene.Player.gameObject);
			// 0.95 seconds is not enough; adding 0.1 brings the total to 1.05 seconds, past one
			// second, and the dialogue appears.
			Host.RunFrame(0.95f);
			Assert.False(scene.DialogueUI.bIsVisible);
			Host.RunFrame(0.1f);
			Assert.True(scene.DialogueUI.bIsVisible);
		}

		[Fact]
		public void ForcedDialogueWithoutFocusStartsAtOnceAndDropsForcedStartWhileRunning()
		{
			DialogueScene scene = DialogueScene.Load();

			// Without camera focus the dialogue shows at once and no focus target is set.
			ForceEvent(scene.Speaker, false, arRecord("first")).OnActivation(scene.Player.gameObject);
			Assert.True(scene.DialogueUI.bIsVisible);
			Assert.Null(scene.CameraController.tFocusTarget);

			// Forced while the first dialogue still runs: no focus target is set and its fade-in
			// event never logs.
			ForceEvent(scene.Speaker, true, arRecord("second")).OnActivation(scene.Player.gameObject);
			scene.RunFrames(11);
			Assert.Null(scene.CameraController.tFocusTarget);
			Assert.Equal(new[] { "first:Player" }, m_liLog);

			// A new session clears the statics while that dialogue still runs; it starts a forced dialogue again.
			DialogueHandler.ClearStatics();
			ForceEvent(scene.Speaker, false, arRecord("third")).OnActivation(scene.Player.gameObject);
			Assert.Equal(new[] { "first:Player", "third:Player" }, m_liLog);
		}

		/// <summary>
		/// With only-first-encounter off, the trigger starts a dialogue even after the player has
		/// talked; with it on, it starts only if the player has not talked yet. Either way,
		/// entering the trigger a second time starts nothing.
		/// </summary>
		[Theory]
		[InlineData(false, true, true)]
		[InlineData(true, false, true)]
		[InlineData(true, true, false)]
		public void ForcedDialogueTriggerStartsOnlyOneDialogue(bool _bOnlyIfFirstEncounter, bool _bTalkedFirst, bool _bStarts)
		{
			GameObject goTrigger = null;
			DialogueScene scene = DialogueScene.Load(_scene =>
			{
				goTrigger = new GameObject("Trigger");
				ForcedDialogueTrigger forcedTrigger = goTrigger.AddComponent<ForcedDialogueTrigger>();
				Host.SetField(forcedTrigger, "m_trigger", goTrigger.AddComponent<GenericTrigger>());
				Host.SetField(forcedTrigger, "m_dialogueSpeaker", _scene.Speaker);
				Host.SetField(forcedTrigger, "m_bEnableOnlyIfFirstEncounterDialogue", _bOnlyIfFirstEncounter);
			});

			// One talk through the trigger and interact button, ended by two continues.
			if(_bTalkedFirst)
			{
				scene.EnterTrigger();
				scene.PressInteract();
				scene.DialogueUI.ContinueDialogue();
				scene.DialogueUI.ContinueDialogue();
			}
			goTrigger.SendMessage("OnTriggerEnter", scene.PlayerCollider);
			scene.RunFrames(11);
			Assert.Equal(_bStarts, scene.DialogueUI.bIsVisible);
			scene.DialogueUI.ContinueDialogue();
			scene.DialogueUI.ContinueDialogue();
			goTrigger.SendMessage("OnTriggerEnter", scene.PlayerCollider);
			scene.RunFrames(11);
			Assert.False(scene.DialogueUI.bIsVisible);
		}

		/// <summary>
		/// In these cases timing 0 fires after each finished dialogue and timing 1 once, at the end
		/// of the sequence. A matching speaker or a matching dialogue triggers it; a different
		/// speaker never does. Sequence timing fires for "first" but not for "loop". InvokeExternal
		/// always adds "done:" with no interactor.
		/// </summary>
		[Theory]
		[InlineData("Keeper", false, null, "done:Player | done:Player done:")]
		[InlineData(null, false, "loop", "| done:Player done:")]
		[InlineData("Keeper", true, null, "| done:Player done:")]
		[InlineData(null, true, "first", "| done:Player done:")]
		[InlineData(null, true, "loop", "| done:")]
		[InlineData("Other", false, null, "| done:")]
		[InlineData("Other", true, null, "| done:")]
		public void FinishedEventInvokerRunsEventsByTimingDialogueSpeakerAndExternally(string _strSpeaker, bool _bSequence, string _strDialogue, string _strLog)
		{
			DialogueFinishedEventInvoker invoker = null;
			DialogueScene scene = DialogueScene.Load(_scene =>
			{
				// The flow goes on to its loop dialogue after the first encounter, so one talk
				// runs both dialogues.
				Host.SetField(_scene.SpeakerState.arDialogueFlows[0], "m_bContinueWithLoopDialogue", true);
				invoker = new GameObject("Invoker").AddComponent<DialogueFinishedEventInvoker>();
				Host.SetField(invoker, "m_dialogueSpeaker", _strSpeaker == "Other" ? new GameObject("Other").AddComponent<DialogueSpeaker>() : _strSpeaker == null ? null : _scene.Speaker);
				// The timing enum is written as its number: 0 or 1.
				Host.SetField(invoker, "m_eTiming", _bSequence ? 1 : 0);
				Host.SetField(invoker, "m_invokeForDialogueSO", _strDialogue == "first" ? _scene.FirstEncounterDialogue : _strDialogue == "loop" ? _scene.LoopDialogue : null);
				Host.SetField(invoker, "m_arInvokeEvents", arRecord("done"));
			});

			scene.EnterTrigger();
			scene.PressInteract();
			scene.DialogueUI.ContinueDialogue();
			scene.DialogueUI.ContinueDialogue();
			// Entries before the marker ran when the first encounter dialogue ended; entries after
			// it come from the continue that follows.
			m_liLog.Add("|");
			scene.DialogueUI.ContinueDialogue();
			invoker.InvokeExternal();
			Assert.Equal(_strLog, string.Join(" ", m_liLog));
		}

		[Fact]
		public void MarkDialogueAsSeenEventEndsFirstEncounterAndIgnoresInvalidReference()
		{
			DialogueScene scene = DialogueScene.Load();
			MarkDialogueAsSeenGameEvent markEvent = new();
			// Activation with no reference and then with an empty one must not throw and must
			// leave the empty id unseen.
			markEvent.OnActivation(null);
			Host.SetField(markEvent, "m_dialogueReference", new DialogueAssetReference(""));
			markEvent.OnActivation(null);
			Assert.False(ProgressionSaveData.bHasSeenFirstEncounterDialogue(""));

			Host.SetField(markEvent, "m_dialogueReference", new DialogueAssetReference(scene.FirstEncounterDialogue.strGuid));
			markEvent.OnActivation(null);
			// The speaker is turned off and on before the talk; the talk then opens the loop
			// dialogue because the first encounter is marked as seen.
			scene.Speaker.gameObject.SetActive(false);
			scene.Speaker.gameObject.SetActive(true);
			scene.EnterTrigger();
			scene.PressInteract();
			Assert.Same(scene.LoopDialogue, scene.DialogueUI.ActiveDialogueSO);
		}

		[Fact]
		public void SetSpeakerStateEventLoadsStateIntoSpeaker()
		{
			DialogueScene scene = DialogueScene.Load();
			Dialogue_SO dialogueSO = DialogueScene.CreateDialogue("dialogue_STORM", "Storm ahead.");
			SetDialogueSpeakerStateGameEvent stateEvent = new();
			Host.SetField(stateEvent, "m_dialogueSpeaker", scene.Speaker);
			// A state with a single flow that has no first encounter dialogue, so the first talk
			// shows the storm line.
			Host.SetField(stateEvent, "m_speakerStateSO", State(Flow(null, dialogueSO)));

			stateEvent.OnActivation(null);
			scene.EnterTrigger();
			scene.PressInteract();
			Assert.Equal("Storm ahead.", scene.DialogueUI.strLine);
		}
	}
}
