using System;
using ELLEDEX.DialogueSystem;
using ELLEDEX.Entities.PossessionSystem;
using UnityEngine;

namespace ELLEDEX.Examples
{
	/// <summary>
	/// Loads the dialogue scene, walks the player up to the speaker and talks to it twice, printing what the dialogue
	/// UI shows, the speaker's flags and the dialogue mode.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			DialogueScene scene = DialogueScene.Load();
			Console.WriteLine($"Scene loaded. {scene.Speaker.name}: first encounter dialogue {scene.Speaker.bHasFirstEncounterDialogue}, any dialogue {scene.Speaker.bHasAnyDialogue}");

			scene.EnterTrigger();
			Console.WriteLine($"The player walks up to {scene.Speaker.name}. Highlight shown: {scene.goHighlightMarker.activeSelf}, glow: {scene.fGlowOpacity}, prompt: {scene.SpeakerInteractable.strActivationPrompt}");

			Talk(scene);
			Console.WriteLine();
			Talk(scene);
			return DialogueHandler.bIsInDialogueMode ? 1 : 0;
		}

		/// <summary>
		/// Presses interact, then continue until the dialogue UI hides.
		/// </summary>
		private static void Talk(DialogueScene _scene)
		{
			Console.WriteLine("The player presses interact.");
			_scene.PressInteract();
			PrintDialogueMode();
			Console.WriteLine($"Highlight shown: {_scene.goHighlightMarker.activeSelf}, presentation camera on: {_scene.goPresentationCamera.activeSelf}");

			while(_scene.DialogueUI.bIsVisible)
			{
				Console.WriteLine($"  {_scene.DialogueUI.strSpeakerName}: \"{_scene.DialogueUI.strLine}\" ({_scene.DialogueUI.eFontStyles})");
				_scene.DialogueUI.ContinueDialogue();
				_scene.RunFrames(1);
			}

			Console.WriteLine("The dialogue UI hides.");
			PrintDialogueMode();
			Console.WriteLine($"{_scene.Speaker.name}: first encounter dialogue {_scene.Speaker.bHasFirstEncounterDialogue}, any dialogue {_scene.Speaker.bHasAnyDialogue}, highlight shown: {_scene.goHighlightMarker.activeSelf}");
		}

		private static void PrintDialogueMode()
		{
			Console.WriteLine($"Dialogue mode: {DialogueHandler.bIsInDialogueMode}, dialogue rule set active: " +
				EntityPossessionManager.Instance.bIsControllerMapRuleSetActive(InputUtils.ControllerMapRuleSet.Dialogue));
		}
	}
}
