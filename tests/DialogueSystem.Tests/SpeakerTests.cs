/*
 * These tests check what a loaded DialogueScene's speaker offers and when its flags and events
 * change, and how the progression conditions that gate flows and state objects answer. Each test
 * changes save data or the speaker state, then reads the flags, the logged events or the dialogues
 * played. Flows and condition lists come from SceneTest helpers and are written into private
 * fields with Host.SetField, mostly inside the Load callback so that they are in place when Load
 * returns. liTalk reports the order of the dialogues played.
 */
using System;
using System.Collections.Generic;
using ELLEDEX.DataConditions;
using ELLEDEX.DataConditions.GenericDataConditionComparers;
using ELLEDEX.DialogueSystem;
using ELLEDEX.Encounter;
using ELLEDEX.Examples;
using ELLEDEX.PlayerProgression;
using ELLEDEX.PlayerProgression.Conditions;
using UnityEngine;
using Xunit;

namespace ELLEDEX.Tests
{
	public class SpeakerTests : SceneTest
	{
		[Fact]
		public void SpeakerOffersDialogueOnceTheCoreSceneHasStarted()
		{
			// Events are logged as strings so that one assertion checks both their order and their
			// values.
			List<string> liEvents = new List<string>();
			DialogueScene scene = DialogueScene.Load(_scene =>
			{
				// With the initializer disabled, the core scene does not start, so the speaker
				// must offer nothing until the test turns it back on.
				_scene.CameraController.GetComponent<CoreSceneInitializer>().enabled = false;
				_scene.Speaker.OnHasAnyDialogueChanged += _b => liEvents.Add("any " + _b);
				_scene.Speaker.OnHasFirstEncounterDialogueChanged += _b => liEvents.Add("first " + _b);
			});
			Assert.False(scene.Speaker.bHasAnyDialogue);

			scene.CameraController.GetComponent<CoreSceneInitializer>().enabled = true;
			// One frame lets the re-enabled initializer run, and the first-encounter event is
			// expected before the any-dialogue event.
			scene.RunFrames(1);

			Assert.True(scene.Speaker.bHasFirstEncounterDialogue);
			Assert.True(scene.Speaker.bStateConditionsFulfilled);
			Assert.True(scene.goStateObject.activeSelf);
			Assert.Equal(new[] { "first True", "any True" }, liEvents);

			// The new flow has no first-encounter dialogue but does have a loop. The first flag
			// drops while the any flag stays true, so only "first False" is added.
			scene.Speaker.LoadSpeakerStateExternal(State(Flow(null, scene.LoopDialogue)));

			Assert.False(scene.Speaker.bHasFirstEncounterDialogue);
			Assert.True(scene.Speaker.bHasAnyDialogue);
			Assert.Equal(new[] { "first True", "any True", "first False" }, liEvents);
		}

		[Fact]
		public void ConditionsAnswerBothWaysAndCallTheirListBack()
		{
			DialogueScene scene = DialogueScene.Load();
			// Fresh GUIDs keep save entries from other tests out of these conditions.
			string strSeen = NewGuid(), strOther = NewGuid(), strSpeaker = NewGuid();
			List<string> liCalls = new List<string>();
			// Wraps one condition in a list, registers a callback that logs the name and the new
			// met state, and returns the list's initial answer.
			bool bWatch(string _strName, IProgressionMilestoneDataCondition _condition) => Conditions(_condition)
				.bInitializeConditionsEventBased((_list, _bMet) => liCalls.Add(_strName + " " + _bMet));

			// Nothing has been seen yet, so "has" answers false and "hasNot" answers true.
			Assert.False(bWatch("seen", Condition<FirstEncounterDialogueSeenCondition>(HasComparer.has, Reference<Dialogue_SO>(strSeen))));
			Assert.True(bWatch("notSeen", Condition<FirstEncounterDialogueSeenCondition>(HasComparer.hasNot, Reference<Dialogue_SO>(strSeen))));
			// The null entry between the two references is expected to be skipped: the list is
			// later reported met once both real GUIDs are seen.
			Assert.False(bWatch("allSeen", Condition<FirstEncounterDialogueSeenCollectionCondition>(HasComparer.has, new[] { Reference<Dialogue_SO>(strSeen), null, Reference<Dialogue_SO>(strOther) })));
			Assert.False(bWatch("encountered", Condition<EncounteredDialogueSpeakerCondition>(HasComparer.has, Reference<DialogueSpeakerData_SO>(strSpeaker))));
			Assert.True(bWatch("notEncountered", Condition<EncounteredDialogueSpeakerCondition>(HasComparer.hasNot, Reference<DialogueSpeakerData_SO>(strSpeaker))));
			// The freshly loaded speaker offers dialogue, so "any" starts true and "hasNot first"
			// starts false.
			Assert.True(bWatch("any", Condition<HasAnyDialogueCondition>(HasComparer.has, scene.Speaker)));
			Assert.False(bWatch("noFirst", Condition<HasFirstEncounterDialogueCondition>(HasComparer.hasNot, scene.Speaker)));
			Assert.False(bWatch("dialogueMode", Condition<DialogueModeCondition>(IsComparer.is_, default(VoidComparer))));
			// Encounter conditions use their own list type, so the not-in-dialogue condition gets
			// its own list and its own callback.
			GenericDataConditionList<IDataCondition<Encounter.Encounter>, Encounter.Encounter> encounterConditions = new(true);
			Host.SetField(encounterConditions, "m_liConditions", new List<IDataCondition<Encounter.Encounter>> { Condition<IsInDialogueModeCondition>(IsComparer.isNot, default(VoidComparer)) });
			Assert.True(encounterConditions.bInitializeConditionsEventBased(new GameObject("Encounter").AddComponent<Encounter.Encounter>(), (_list, _bMet) => liCalls.Add("notInDialogue " + _bMet)));

			// Marking strSeen alone must not call "allSeen" back, because strOther is still
			// unseen. Only marking the second GUID completes the collection.
			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(strSeen);
			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(strOther);
			ProgressionSaveData.bEncounterDialogueSpeaker(strSpeaker);
			// An empty state takes away both the first-encounter dialogue and any dialogue. The
			// expected log has "noFirst True" before "any False".
			scene.Speaker.LoadSpeakerStateExternal(State());
			DialogueHandler.StartForcedDialogue(scene.Speaker, null, false);

			// There is one entry per condition, so no callback fires for a change that leaves its
			// answer the same.
			Assert.Equal(new[] { "seen True", "notSeen False", "allSeen True", "encountered True", "notEncountered False", "noFirst True",
				"any False", "dialogueMode True", "notInDialogue False" }, liCalls);
		}

		/// <summary>
		/// Rows: with one of two conditions met, "all" fails and "any" passes. An empty list passes
		/// under "all" and fails under "any".
		/// </summary>
		[Theory]
		[InlineData(true, false, false)]
		[InlineData(false, false, true)]
		[InlineData(true, true, true)]
		[InlineData(false, true, false)]
		public void ListNeedsAllOrAnyOfItsConditions(bool _bAllConditionsMustBeMet, bool _bEmpty, bool _bMet)
		{
			string strSeen = NewGuid();
			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(strSeen);
			ProgressionMilestoneDataConditionList conditionList = new ProgressionMilestoneDataConditionList(_bAllConditionsMustBeMet);
			if(!_bEmpty)
			{
				// One condition names a GUID that is never seen and the other names strSeen, so
				// exactly one of the two is met.
				Host.SetField(conditionList, "m_liConditions", new List<IProgressionMilestoneDataCondition> {
					Condition<FirstEncounterDialogueSeenCondition>(HasComparer.has, Reference<Dialogue_SO>(NewGuid())),
					Condition<FirstEncounterDialogueSeenCondition>(HasComparer.has, Reference<Dialogue_SO>(strSeen)) });
			}

			Assert.Equal(_bMet, conditionList.bCheckProgressionConditions());
		}

		[Fact]
		public void FirstEncounterWhoseConditionsBecomeMetLaterIsQueuedOnce()
		{
			string strUnlock = NewGuid();
			// The flow holds a first-encounter dialogue and a loop, gated on strUnlock being seen,
			// so the speaker starts with nothing to offer.
			DialogueScene scene = DialogueScene.Load(_scene => Host.SetField(_scene.Speaker, "m_speakerStateSO", State(Flow(_scene.FirstEncounterDialogue, _scene.LoopDialogue,
				Conditions(Condition<FirstEncounterDialogueSeenCondition>(HasComparer.has, Reference<Dialogue_SO>(strUnlock)))))));
			Assert.False(scene.Speaker.bHasAnyDialogue);

			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(strUnlock);
			// A second, unrelated save change must not queue the first encounter again. The two
			// talks show it once and then the loop.
			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(NewGuid());

			Assert.True(scene.Speaker.bHasFirstEncounterDialogue);
			Assert.Equal(new[] { scene.FirstEncounterDialogue }, liTalk(scene));
			Assert.Equal(new[] { scene.LoopDialogue }, liTalk(scene));
		}

		[Fact]
		public void LoopRotationGoesOnOverTheRestWhenItsListShrinks()
		{
			string strClosed = NewGuid();
			Dialogue_SO[] arLoops = { DialogueScene.CreateDialogue("a", "A"), DialogueScene.CreateDialogue("b", "B"), DialogueScene.CreateDialogue("c", "C") };
			// Three loop-only flows, where the middle one stays open only while strClosed is
			// unseen.
			DialogueScene scene = DialogueScene.Load(_scene => Host.SetField(_scene.Speaker, "m_speakerStateSO", State(Flow(null, arLoops[0]),
				Flow(null, arLoops[1], null, Conditions(Condition<FirstEncounterDialogueSeenCondition>(HasComparer.hasNot, Reference<Dialogue_SO>(strClosed)))),
				Flow(null, arLoops[2]))));

			Assert.Equal(new[] { arLoops[0], arLoops[1] }, liTalk(scene, 2));
			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(strClosed);
			// After b closes, the next talk gives a rather than c, and then c and a follow. The
			// rotation goes on over the two remaining flows.
			Assert.Equal(new[] { arLoops[0], arLoops[2], arLoops[0] }, liTalk(scene, 3));

			// Loading a new state replaces the rotation with its single loop, and the talk leaves
			// dialogue mode.
			scene.Speaker.LoadSpeakerStateExternal(State(Flow(null, arLoops[1])));
			Assert.Equal(new[] { arLoops[1] }, liTalk(scene));
			Assert.False(DialogueHandler.bIsInDialogueMode);
		}

		[Fact]
		public void LoopDialogueLeavesAndComesBackEachTimeItsConditionsChange()
		{
			DialogueSpeaker otherSpeaker = null;
			DialogueScene scene = DialogueScene.Load(_scene =>
			{
				otherSpeaker = new GameObject("Other").AddComponent<DialogueSpeaker>();
				// An empty array gives the other speaker no state objects to toggle.
				Host.SetField(otherSpeaker, "m_arEnableObjectsByConditionState", new GameObject[0]);
				// The loop is open only while the other speaker has no dialogue.
				Host.SetField(_scene.Speaker, "m_speakerStateSO", State(Flow(null, _scene.LoopDialogue, null,
					Conditions(Condition<HasAnyDialogueCondition>(HasComparer.hasNot, otherSpeaker)))));
			});
			Assert.True(scene.Speaker.bHasAnyDialogue);

			// Two rounds check that the loop leaves and comes back on every change, not just the
			// first one.
			for(int i = 0; i < 2; i++)
			{
				otherSpeaker.LoadSpeakerStateExternal(State(Flow(null, scene.LoopDialogue)));
				Assert.False(scene.Speaker.bHasAnyDialogue);
				otherSpeaker.LoadSpeakerStateExternal(State());
				Assert.True(scene.Speaker.bHasAnyDialogue);
			}
			Assert.Equal(new[] { scene.LoopDialogue }, liTalk(scene));
		}

		[Fact]
		public void StateObjectsAndDialoguesFollowTheStateConditions()
		{
			string strUnlock = NewGuid();
			List<bool> liChanges = new List<bool>();
			DialogueScene scene = DialogueScene.Load(_scene =>
			{
				// These state conditions gate the state object, the dialogue and the glow
				// together.
				Host.SetField(_scene.Speaker, "m_stateConditions", Conditions(Condition<FirstEncounterDialogueSeenCondition>(HasComparer.has, Reference<Dialogue_SO>(strUnlock))));
				_scene.Speaker.OnStateConditionsFulfilledStateChanged += liChanges.Add;
			});
			Assert.False(scene.goStateObject.activeSelf);
			Assert.False(scene.Speaker.bHasAnyDialogue);
			Assert.Equal(0f, scene.fGlowOpacity);

			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(strUnlock);

			Assert.True(scene.goStateObject.activeSelf);
			Assert.True(scene.Speaker.bHasFirstEncounterDialogue);
			Assert.Equal(1f, scene.fGlowOpacity);
			// Exactly one change event is expected for the single unlock.
			Assert.Equal(new[] { true }, liChanges);
		}

		/// <summary>
		/// Talks to the speaker to the end, that many times, and returns the dialogues the UI showed.
		/// </summary>
		private static List<Dialogue_SO> liTalk(DialogueScene _scene, int _iTimes = 1)
		{
			List<Dialogue_SO> liShown = new List<Dialogue_SO>();
			// The trigger is entered once and then used for every talk.
			_scene.EnterTrigger();
			for(int i = 0; i < _iTimes; i++)
			{
				_scene.PressInteract();
				// Continuing until the UI hides ends the whole dialogue.
				while(_scene.DialogueUI.bIsVisible)
				{
					// The UI keeps the same dialogue over several lines, so each dialogue is added
					// only when it differs from the last entry. Two talks in a row with the same
					// dialogue would therefore show up as one entry.
					if(liShown.Count == 0 || liShown[^1] != _scene.DialogueUI.ActiveDialogueSO)
					{
						liShown.Add(_scene.DialogueUI.ActiveDialogueSO);
					}
					_scene.DialogueUI.ContinueDialogue();
				}
			}
			return liShown;
		}
	}
}
