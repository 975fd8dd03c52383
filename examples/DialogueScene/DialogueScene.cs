// Stand-in only: the host's part of a scene, as Unity would load and run it on the stand-in engine of stubs/.
// It builds the objects, sets their serialized fields, runs frames and delivers the trigger message and the player's
// presses; everything else is done by the dialogue system's own classes.
using System;
using ELLEDEX.CameraSystem.Ingame;
using ELLEDEX.DialogueSystem;
using ELLEDEX.Entities;
using ELLEDEX.Entities.SubComponents;
using ELLEDEX.Interactables;
using ELLEDEX.Loca;
using UnityEngine;

namespace ELLEDEX.Examples
{
	/// <summary>
	/// The core scene (initializer, camera controller, dialogue UI), a player entity and one dialogue speaker with its
	/// data, state asset, interactable, trigger, highlight and presentation camera.
	/// </summary>
	public class DialogueScene
	{
		public const float c_fFrameTime = 0.1f;

		#region Properties

		public IngameCameraController CameraController { get; private set; }
		public DialogueUI DialogueUI { get; private set; }

		public Entity Player { get; private set; }
		public EntityInteractionComponent PlayerInteraction { get; private set; }
		public Collider PlayerCollider { get; private set; }

		public DialogueSpeaker Speaker { get; private set; }
		public WorldInfoDialogueSpeakerInteractable SpeakerInteractable { get; private set; }
		public MeshRenderer SpeakerRenderer { get; private set; }
		/// <summary>
		/// Glow of the speaker's world info material.
		/// </summary>
		public float fGlowOpacity => SpeakerRenderer.sharedMaterials[0].GetFloat(Shader.PropertyToID("_Glow_Opacity"));
		public GameObject goPresentationCamera { get; private set; }
		public GameObject goHighlightMarker { get; private set; }
		/// <summary>
		/// Shown while the speaker's state conditions hold.
		/// </summary>
		public GameObject goStateObject { get; private set; }

		public DialogueSpeakerData_SO SpeakerData { get; private set; }
		public DialogueSpeakerState_SO SpeakerState { get; private set; }
		public Dialogue_SO FirstEncounterDialogue { get; private set; }
		public Dialogue_SO LoopDialogue { get; private set; }

		#endregion

		/// <summary>
		/// Builds and loads the scene. _onBuilt sees the built scene before it gets its first messages, as a loader's
		/// data would, and may change its serialized fields. Then one frame runs, which starts the scripts.
		/// </summary>
		public static DialogueScene Load(Action<DialogueScene> _onBuilt = null)
		{
			DialogueScene scene = new DialogueScene();
			using(Host.LoadScene())
			{
				scene.Build();
				_onBuilt?.Invoke(scene);
			}
			scene.RunFrames(1);
			return scene;
		}

		private void Build()
		{
			GameObject goCore = new GameObject("Core");
			goCore.AddComponent<CoreSceneInitializer>();
			CameraController = goCore.AddComponent<IngameCameraController>();
			DialogueUI = goCore.AddComponent<DialogueUI>();

			GameObject goPlayer = new GameObject("Player");
			Player = goPlayer.AddComponent<Entity>();
			PlayerInteraction = goPlayer.AddComponent<EntityInteractionComponent>();
			PlayerCollider = goPlayer.AddComponent<Collider>();

			FirstEncounterDialogue = CreateDialogue("dialogue_KEEPER_FIRSTENCOUNTER", "Well met, traveller. I have kept this lighthouse for forty years.\nWhen the lamp goes dark, the fog comes calling.");
			LoopDialogue = CreateDialogue("dialogue_KEEPER_LOOP", "Mind the rocks on your way down.");
			SpeakerData = ScriptableObject.CreateInstance<DialogueSpeakerData_SO>();
			SpeakerData.name = "dialoguespeakerdata_KEEPER";
			SpeakerData.strGuid = Guid.NewGuid().ToString("N");
			Host.SetField(SpeakerData, "m_speakerName", new CustomLocalizedString("Keeper Alma"));
			SpeakerState = ScriptableObject.CreateInstance<DialogueSpeakerState_SO>();
			Host.SetField(SpeakerState, "m_arDialogueFlows", new[] { new DialogueFlow(FirstEncounterDialogue, LoopDialogue) });

			GameObject goSpeaker = new GameObject("Keeper");
			goSpeaker.transform.position = new Vector3(4f, 0f, 2f);
			Speaker = goSpeaker.AddComponent<DialogueSpeaker>();
			Collider speakerTrigger = goSpeaker.AddComponent<Collider>();
			SpeakerRenderer = goSpeaker.AddComponent<MeshRenderer>();
			SpeakerRenderer.sharedMaterials = new[] { new Material { name = "mat_details_worldpickups" } };
			SpeakerInteractable = goSpeaker.AddComponent<WorldInfoDialogueSpeakerInteractable>();

			goPresentationCamera = new GameObject("PresentationCamera");
			goPresentationCamera.transform.SetParent(goSpeaker.transform, false);
			PresentationCameraHelper presentationCameraHelper = goPresentationCamera.AddComponent<PresentationCameraHelper>();
			goPresentationCamera.SetActive(false);

			goStateObject = new GameObject("Lantern");
			goStateObject.transform.SetParent(goSpeaker.transform, false);

			GameObject goHighlight = new GameObject("Highlight");
			goHighlight.transform.SetParent(goSpeaker.transform, false);
			goHighlightMarker = new GameObject("Marker");
			goHighlightMarker.transform.SetParent(goHighlight.transform, false);
			InteractableIndicator interactableIndicator = goHighlight.AddComponent<InteractableIndicator>();
			Host.SetField(interactableIndicator, "m_goTarget", goHighlightMarker);
			DialogueSpeakerHighlight highlight = goHighlight.AddComponent<DialogueSpeakerHighlight>();
			Host.SetField(highlight, "m_dialogueSpeaker", Speaker);
			Host.SetField(highlight, "m_interactableIndicator", interactableIndicator);

			Host.SetField(Speaker, "m_speakerDataSO", SpeakerData);
			Host.SetField(Speaker, "m_speakerStateSO", SpeakerState);
			Host.SetField(Speaker, "m_presentationCameraHelper", presentationCameraHelper);
			Host.SetField(Speaker, "m_arEnableObjectsByConditionState", new[] { goStateObject });
			Host.SetField(SpeakerInteractable, "m_dialogueSpeaker", Speaker);
			Host.SetField(SpeakerInteractable, "m_interactionTrigger", speakerTrigger);
			Host.SetField(SpeakerInteractable, "m_meshRenderer", SpeakerRenderer);
			Host.SetField(SpeakerInteractable, "m_interactionPrompt", new CustomLocalizedString("Talk"));
		}

		/// <summary>
		/// A dialogue asset with its own GUID and a raw text.
		/// </summary>
		public static Dialogue_SO CreateDialogue(string _strName, string _strText)
		{
			Dialogue_SO dialogueSO = ScriptableObject.CreateInstance<Dialogue_SO>();
			dialogueSO.name = _strName;
			dialogueSO.strGuid = Guid.NewGuid().ToString("N");
			Host.SetField(dialogueSO, "m_dialogueText", new DialogueText(_strText));
			return dialogueSO;
		}

		#region Host

		public void RunFrames(int _iFrames)
		{
			for(int i = 0; i < _iFrames; i++)
			{
				Host.RunFrame(c_fFrameTime);
			}
		}

		/// <summary>
		/// The physics engine's message when the player walks into the speaker's trigger.
		/// </summary>
		public void EnterTrigger()
		{
			Speaker.gameObject.SendMessage("OnTriggerEnter", PlayerCollider);
		}

		/// <summary>
		/// The player presses interact and lets go after one frame.
		/// </summary>
		public void PressInteract()
		{
			PlayerInteraction.OnInteractionPressed();
			RunFrames(1);
			PlayerInteraction.OnInteractionReleased();
		}

		#endregion
	}
}
