/*
 * Tests how dialogue and the shop hand over to each other. DialogueShopOpener opens a shop after a
 * named dialogue ends. StartDialogueOnShopClose starts the speaker's dialogue when the shop
 * closes, with or without the presentation camera and subject to a condition list. LoadShopScene
 * adds a shop counter Interactable whose activation runs an OpenShopGameEvent for a new
 * assortment. The assortment, event and counter stay in fields so the tests can assert on them.
 */
using System;
using System.Collections.Generic;
using ELLEDEX.DataConditions.GenericDataConditionComparers;
using ELLEDEX.DialogueSystem;
using ELLEDEX.Examples;
using ELLEDEX.GenericGameEvents;
using ELLEDEX.Interactables;
using ELLEDEX.PlayerProgression;
using ELLEDEX.Shop;
using UnityEngine;
using Xunit;

namespace ELLEDEX.Tests
{
	public class ShopTests : SceneTest
	{
		private ShopAssortment m_assortment;
		private OpenShopGameEvent m_openShopEvent;
		private Interactable m_interactable;

		/// <summary>
		/// The scene with a shop counter whose activation opens m_assortment; _onBuilt adds the shop scripts.
		/// </summary>
		private DialogueScene LoadShopScene(Action<DialogueScene> _onBuilt)
		{
			return DialogueScene.Load(_scene =>
			{
				m_assortment = ScriptableObject.CreateInstance<ShopAssortment>();
				m_openShopEvent = new OpenShopGameEvent();
				Host.SetField(m_openShopEvent, "m_shopAssortment", m_assortment);
				m_interactable = new GameObject("ShopCounter").AddComponent<Interactable>();
				// Opening the shop is the counter's only activation event, so StartInteraction on
				// the counter opens m_assortment.
				Host.SetField(m_interactable.InteractableStateMachine.ActivationState, "m_liActivationEvents", new List<GenericGameEventBase> { m_openShopEvent });
				_onBuilt(_scene);
			});
		}

		private StartDialogueOnShopClose AddShopCloseDialogue(DialogueScene _scene, bool _bEnableCameraPresentation)
		{
			StartDialogueOnShopClose startDialogue = m_interactable.gameObject.AddComponent<StartDialogueOnShopClose>();
			Host.SetField(startDialogue, "m_dialogueSpeaker", _scene.Speaker);
			Host.SetField(startDialogue, "m_interactable", m_interactable);
			Host.SetField(startDialogue, "m_bEnableCameraPresentation", _bEnableCameraPresentation);
			return startDialogue;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TalkToTheEndOpensTheShopOnlyAfterTheNamedDialogueAndCloseStopsThePresentation(bool _bNamedDialogue)
		{
			DialogueScene scene = LoadShopScene(_scene =>
			{
				DialogueShopOpener shopOpener = _scene.Speaker.gameObject.AddComponent<DialogueShopOpener>();
				// Naming the loop dialogue, which this single talk never reaches, is the case
				// where the shop must stay closed.
				Host.SetField(shopOpener, "m_openAfterDialogueSO", _bNamedDialogue ? _scene.FirstEncounterDialogue : _scene.LoopDialogue);
				Host.SetField(shopOpener, "m_interactable", m_interactable);
			});

			scene.EnterTrigger();
			scene.PressInteract();
			// One continue and one frame at a time until the UI hides, whatever the dialogue's
			// length.
			while(scene.DialogueUI.bIsVisible)
			{
				scene.DialogueUI.ContinueDialogue();
				scene.RunFrames(1);
			}

			Assert.False(DialogueHandler.bIsInDialogueMode);
			if(!_bNamedDialogue)
			{
				Assert.Null(ShopManager.OpenAssortment);
				Assert.Null(scene.CameraController.goActivePresentationCamera);
				Assert.False(scene.goPresentationCamera.activeSelf);
				return;
			}
			Assert.Same(m_assortment, ShopManager.OpenAssortment);
			Assert.Same(scene.goPresentationCamera, scene.CameraController.goActivePresentationCamera);
			// A shop opened after dialogue uses the camera presentation, both on the manager and
			// on the open event.
			Assert.True(ShopManager.s_bUseCameraPresentation);
			Assert.True(m_openShopEvent.bEnterCameraPresentationMode);

			// Closing the shop clears the active presentation camera and turns its object off.
			ShopManager.CloseShop();

			Assert.Null(scene.CameraController.goActivePresentationCamera);
			Assert.False(scene.goPresentationCamera.activeSelf);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ClosingTheShopStartsTheSpeakersDialogueWithTheCameraAsSet(bool _bEnableCameraPresentation)
		{
			DialogueScene scene = LoadShopScene(_scene => AddShopCloseDialogue(_scene, _bEnableCameraPresentation));

			// The counter is used directly here, with no dialogue before it.
			m_interactable.StartInteraction(scene.Player);
			Assert.Same(m_assortment, ShopManager.OpenAssortment);
			Assert.False(ShopManager.s_bUseCameraPresentation);
			ShopManager.CloseShop();

			// Closing the shop starts the speaker's first encounter dialogue at once; the
			// presentation camera is on only when the component enables it.
			Assert.True(DialogueHandler.bIsInDialogueMode);
			Assert.Same(scene.FirstEncounterDialogue, scene.DialogueUI.ActiveDialogueSO);
			Assert.Equal(_bEnableCameraPresentation, scene.goPresentationCamera.activeSelf);
		}

		[Fact]
		public void ClosingWhileConditionsFailStartsNoDialogueAndEachOpeningStartsOneAfterTheConditionsHold()
		{
			string strGuid = NewGuid();
			// The only condition needs the new strGuid to be marked as a seen first encounter,
			// which no dialogue in the scene has.
			DialogueScene scene = LoadShopScene(_scene => Host.SetField(AddShopCloseDialogue(_scene, true), "m_conditionList",
				Conditions(Condition<FirstEncounterDialogueSeenCondition>(HasComparer.has, Reference<Dialogue_SO>(strGuid)))));

			m_interactable.StartInteraction(scene.Player);
			Assert.True(ShopManager.s_bUseCameraPresentation);
			ShopManager.CloseShop();

			// With the condition failing, closing the shop starts no dialogue.
			Assert.False(DialogueHandler.bIsInDialogueMode);
			Assert.False(scene.DialogueUI.bIsVisible);

			m_interactable.StartInteraction(scene.Player);
			// The id is marked while the shop is still open, so the condition holds by the time it
			// closes.
			ProgressionSaveData.bMarkFirstEncounterDialogueAsSeen(strGuid);
			Assert.False(ShopManager.s_bUseCameraPresentation);
			ShopManager.CloseShop();

			int iPresses = 0;
			// Counts continues until the UI hides; two presses mean the started dialogue ran to
			// its end.
			for(; scene.DialogueUI.bIsVisible; iPresses++)
			{
				scene.DialogueUI.ContinueDialogue();
			}
			Assert.Equal(2, iPresses);
		}
	}
}
