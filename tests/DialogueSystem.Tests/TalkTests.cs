/*
 * These tests drive a full talk through DialogueScene by entering the trigger, pressing or holding
 * interact, and continuing lines. At each step they check dialogue mode, the Dialogue controller
 * rule set, the open UI count, the presentation camera, save data, the prompt, the glow and the
 * highlight marker. Setup goes into private fields through Host.SetField inside the Load callback.
 * Expected lines and names come from the scene's default speaker data, whose first encounter has
 * two lines and whose loop has one.
 */
using System.Collections.Generic;
using ELLEDEX.DialogueSystem;
using ELLEDEX.Entities;
using ELLEDEX.Entities.PossessionSystem;
using ELLEDEX.Examples;
using ELLEDEX.GenericGameEvents;
using ELLEDEX.Loca;
using ELLEDEX.PlayerProgression;
using LB_Utility.Unity.EventManager;
using UnityEngine;
using Xunit;

namespace ELLEDEX.Tests
{
	public class TalkTests : SceneTest
	{
		[Fact]
		public void TalkToSpeakerFromTriggerToTheEndThenAgain()
		{
			DialogueScene scene = DialogueScene.Load(_scene =>
			{
				// The prompt event runs when the first-encounter dialogue finishes, so the prompt
				// must still read "Talk" mid-dialogue and change only at the end.
				SetDialogueSpeakerInteractablePromptGameEvent promptEvent = new SetDialogueSpeakerInteractablePromptGameEvent();
				Host.SetField(promptEvent, "m_dialogueSpeakerInteractable", _scene.SpeakerInteractable);
				Host.SetField(promptEvent, "m_interactionPrompt", new CustomLocalizedString("Talk again"));
				Host.SetField(_scene.FirstEncounterDialogue, "m_arDialogueFinishedEvents", new GenericGameEventBase[] { promptEvent });
			});
			EntityPossessionManager possessionManager = EntityPossessionManager.Instance;

			scene.EnterTrigger();
			scene.PressInteract();

			Assert.True(DialogueHandler.bIsInDialogueMode);
			Assert.True(possessionManager.bIsControllerMapRuleSetActive(InputUtils.ControllerMapRuleSet.Dialogue));
			Assert.Equal(1, possessionManager.iOpenInteractiveUIs);
			Assert.True(scene.goPresentationCamera.activeSelf);
			// The speaker counts as encountered as soon as the dialogue starts, not when it ends.
			Assert.True(ProgressionSaveData.bHasEncounteredDialogueSpeaker(Reference<DialogueSpeakerData_SO>(scene.SpeakerData.strGuid)));
			Assert.Equal("Keeper Alma", scene.DialogueUI.strSpeakerName);
			Assert.Equal("Well met, traveller. I have kept this lighthouse for forty years.", scene.DialogueUI.strLine);

			scene.DialogueUI.ContinueDialogue();
			Assert.Equal("When the lamp goes dark, the fog comes calling.", scene.DialogueUI.strLine);
			Assert.Equal("Talk", scene.SpeakerInteractable.strActivationPrompt);

			scene.DialogueUI.ContinueDialogue();
			Assert.False(scene.DialogueUI.bIsVisible);
			Assert.False(DialogueHandler.bIsInDialogueMode);
			Assert.False(possessionManager.bIsControllerMapRuleSetActive(InputUtils.ControllerMapRuleSet.Dialogue));
			Assert.Equal(0, possessionManager.iOpenInteractiveUIs);
			Assert.False(scene.goPresentationCamera.activeSelf);
			Assert.Null(scene.CameraController.tFocusTarget);
			// The first encounter is marked seen only once it has finished.
			Assert.True(ProgressionSaveData.bHasSeenFirstEncounterDialogue(scene.FirstEncounterDialogue.strGuid));
			Assert.Equal("Talk again", scene.SpeakerInteractable.strActivationPrompt);

			// A new press without re-entering the trigger plays the loop's single line. One
			// continue then ends it.
			scene.PressInteract();
			Assert.Equal("Mind the rocks on your way down.", scene.DialogueUI.strLine);
			scene.DialogueUI.ContinueDialogue();
			Assert.False(DialogueHandler.bIsInDialogueMode);
		}

		[Fact]
		public void DialogueWithoutTextShowsNoLineAndEndsOnContinue()
		{
			// A dialogue asset with no lines at all.
			DialogueScene scene = DialogueScene.Load(_scene => Host.SetField(_scene.Speaker, "m_speakerStateSO",
				State(new DialogueFlow(null, ScriptableObject.CreateInstance<Dialogue_SO>()))));
			scene.EnterTrigger();
			scene.PressInteract();

			Assert.True(DialogueHandler.bIsInDialogueMode);
			Assert.True(scene.DialogueUI.bIsVisible);
			// The UI shows with no line, and one continue leaves dialogue mode and the Dialogue
			// rule set.
			Assert.Null(scene.DialogueUI.strLine);

			scene.DialogueUI.ContinueDialogue();
			Assert.False(DialogueHandler.bIsInDialogueMode);
			Assert.False(EntityPossessionManager.Instance.bIsControllerMapRuleSetActive(InputUtils.ControllerMapRuleSet.Dialogue));
		}

		[Fact]
		public void HoldToTalkIsCancelledByAnEarlyRelease()
		{
			// With a 0.3 charge time, progress times 3 rounds to whole steps. The first hold
			// reports 1 and 2, the early release reports 0, and the second hold reports 1, 2 and
			// 3, starting dialogue only on the third frame.
			DialogueScene scene = DialogueScene.Load(_scene => Host.SetField(_scene.SpeakerInteractable, "m_fInteractionChargeTime", 0.3f));
			List<float> liProgress = new List<float>();
			System.Action<PlayerInteractionInputUpdateEvent> onProgress = _event => liProgress.Add(_event.m_fInputProgress);
			UnityEventManager<PlayerEvent>.Instance.AddListener(onProgress);
			scene.EnterTrigger();

			scene.PlayerInteraction.OnInteractionPressed();
			scene.RunFrames(1);
			scene.PlayerInteraction.OnInteractionReleased();
			// Five more frames after the release add nothing beyond the single 0.
			scene.RunFrames(5);
			Assert.False(DialogueHandler.bIsInDialogueMode);

			scene.PlayerInteraction.OnInteractionPressed();
			scene.RunFrames(2);
			Assert.False(DialogueHandler.bIsInDialogueMode);
			scene.RunFrames(1);
			// The listener is removed so the global event manager does not keep calling into a
			// finished test.
			UnityEventManager<PlayerEvent>.Instance.RemoveListener(onProgress);

			Assert.True(DialogueHandler.bIsInDialogueMode);
			Assert.Equal(new[] { 1, 2, 0, 1, 2, 3 }, liProgress.ConvertAll(_f => (int)System.Math.Round(_f * 3)));
		}

		[Fact]
		public void NoInteractionWithoutDialogueOrInCombatWhenSoSet()
		{
			// This interactable is set to refuse interaction while the player is in combat.
			DialogueScene scene = DialogueScene.Load(_scene => Host.SetField(_scene.SpeakerInteractable, "m_bDisableDuringCombat", true));
			scene.EnterTrigger();

			EntityManager.Instance.SetPlayerInCombat(true);
			scene.PressInteract();
			Assert.False(DialogueHandler.bIsInDialogueMode);
			// Combat also hides the glow.
			Assert.Equal(0f, scene.fGlowOpacity);

			EntityManager.Instance.SetPlayerInCombat(false);
			// The glow returns as soon as combat ends, without another press.
			Assert.Equal(1f, scene.fGlowOpacity);
			// An empty state leaves nothing to say, so a press does nothing and the glow goes off.
			scene.Speaker.LoadSpeakerStateExternal(State());
			scene.PressInteract();
			Assert.False(DialogueHandler.bIsInDialogueMode);
			Assert.Equal(0f, scene.fGlowOpacity);

			scene.Speaker.LoadSpeakerStateExternal(scene.SpeakerState);
			scene.EnterTrigger();
			scene.PressInteract();
			Assert.True(DialogueHandler.bIsInDialogueMode);
		}

		[Fact]
		public void PressDuringARunningDialogueStartsNothing()
		{
			DialogueScene scene = DialogueScene.Load();
			int iSequencesStarted = 0;
			// OnDialogueSequenceStarted is static, so the counter sees every sequence that is
			// started.
			DialogueHandler.OnDialogueSequenceStarted += _data => iSequencesStarted++;
			scene.EnterTrigger();
			scene.PressInteract();
			scene.DialogueUI.ContinueDialogue();

			// A second press in the middle of the first encounter must not start a new sequence,
			// and the current line stays.
			scene.PressInteract();

			Assert.Equal(1, iSequencesStarted);
			Assert.Equal("When the lamp goes dark, the fog comes calling.", scene.DialogueUI.strLine);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void HighlightFollowsTheSpeakersFlags(bool _bHighlightForAnyDialogue)
		{
			// The highlight component sits on the marker's parent.
			DialogueScene scene = DialogueScene.Load(_scene => Host.SetField(_scene.goHighlightMarker.transform.parent.gameObject.GetComponent<DialogueSpeakerHighlight>(),
				"m_bHighlightForAnyDialogue", _bHighlightForAnyDialogue));
			Assert.True(scene.goHighlightMarker.activeSelf);

			scene.EnterTrigger();
			scene.PressInteract();
			// The marker hides while the talk runs.
			Assert.False(scene.goHighlightMarker.activeSelf);

			scene.DialogueUI.ContinueDialogue();
			scene.DialogueUI.ContinueDialogue();
			// After both first-encounter lines, the marker shows again only when it highlights for
			// any dialogue. Otherwise it follows the first-encounter flag, which is now false.
			Assert.Equal(_bHighlightForAnyDialogue, scene.goHighlightMarker.activeSelf);

			// Removing the seen entry and reloading the state makes the first encounter available
			// again, so both settings show the marker.
			ProgressionSaveData.RemoveSeenFirstEncounterDialogue(scene.FirstEncounterDialogue.strGuid);
			scene.Speaker.LoadSpeakerStateExternal(scene.SpeakerState);
			Assert.True(scene.goHighlightMarker.activeSelf);
		}
	}
}
