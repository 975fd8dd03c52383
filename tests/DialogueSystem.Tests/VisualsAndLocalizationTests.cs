/*
 * These tests check that DialogueCharacterVisuals plays spawn and despawn effects and sounds, and
 * how dialogue text resolves per locale. Effects and sounds are checked through console output
 * captured by strCaptureConsole, in forms such as "ParticleSystem SpawnVfx plays" and "AudioClip
 * SpawnClip sounds at" followed by a position. CreateCharacter builds the character and keeps its
 * animator and despawn effect in fields for the assertions. The selected locale is saved when the
 * test object is built and restored in Dispose, because the locale tests change it.
 */
using ELLEDEX.Audio;
using ELLEDEX.CharacterCreation;
using ELLEDEX.CharacterCreation.Character;
using ELLEDEX.DialogueSystem;
using ELLEDEX.Loca;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Xunit;

namespace ELLEDEX.Tests
{
	public class VisualsAndLocalizationTests : SceneTest
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this holds the locale from before that
		/// test.
		/// </summary>
		private readonly Locale m_previousLocale = LocalizationSettings.SelectedLocale;
		private Animator m_animator;
		private ParticleSystem m_despawnVfx;

		public override void Dispose()
		{
			LocalizationSettings.SelectedLocale = m_previousLocale;
			base.Dispose();
		}

		/// <summary>
		/// An inactive character at (1, 2, 3) with its effects, sounds and an animator whose despawn state holds the behaviour.
		/// </summary>
		private DialogueCharacterVisuals CreateCharacter(GameObject _goParent = null)
		{
			// The character is built inside the scene opened by Host.LoadScene, which is disposed
			// when the block is left.
			using(Host.LoadScene())
			{
				GameObject goCharacter = new GameObject("Character");
				goCharacter.transform.SetParent(_goParent?.transform, true);
				goCharacter.transform.position = new Vector3(1f, 2f, 3f);
				// The character starts inactive so that Spawn has to activate it.
				goCharacter.SetActive(false);
				GameObject goModel = new GameObject("Model");
				goModel.transform.SetParent(goCharacter.transform, true);
				m_animator = goModel.AddComponent<Animator>();
				goModel.AddComponent<CustomizableCharacter>();
				// The behaviour goes on the "triggerDespawn" state, where the tests look it up
				// through GetBehaviours.
				m_animator.AddState("triggerDespawn", ScriptableObject.CreateInstance<DialogueCharacterAnimatorSMB>());
				GameObject goDespawnVfx = new GameObject("DespawnVfx");
				goDespawnVfx.transform.SetParent(goCharacter.transform, true);
				// The despawn effect is a child of the character, so a test can check that Despawn
				// detaches it. The spawn effect has no parent.
				m_despawnVfx = goDespawnVfx.AddComponent<ParticleSystem>();

				DialogueCharacterVisuals visuals = goCharacter.AddComponent<DialogueCharacterVisuals>();
				Host.SetField(visuals, "m_animator", m_animator);
				Host.SetField(visuals, "m_spawnVfx", new GameObject("SpawnVfx").AddComponent<ParticleSystem>());
				Host.SetField(visuals, "m_spawnSfx", Sound("SpawnClip"));
				Host.SetField(visuals, "m_despawnVfx", m_despawnVfx);
				Host.SetField(visuals, "m_despawnSfx", Sound("DespawnClip"));
				return visuals;
			}
		}

		private static AudioClipData Sound(string _strClip)
		{
			AudioClipData audioClipData = ScriptableObject.CreateInstance<AudioClipData>();
			// The clip name is what shows in the captured output.
			Host.SetField(audioClipData, "m_audioClip", new AudioClip { name = _strClip });
			return audioClipData;
		}

		[Fact]
		public void SpawnAndDespawnPlayEffectsAndSoundsAndWorkAgainWithFreshBehaviours()
		{
			DialogueCharacterVisuals visuals = CreateCharacter();
			// The first bound behaviour is kept so the test can check that it is destroyed after
			// Despawn.
			DialogueCharacterAnimatorSMB firstSMB = m_animator.GetBehaviours<DialogueCharacterAnimatorSMB>()[0];

			// The pooled character is spawned again somewhere else.
			Vector3[] arPositions = { new Vector3(1f, 2f, 3f), new Vector3(4f, 5f, 6f) };
			// Two rounds at different positions check that the sounds and the despawn effect use
			// the current position and that a second spawn still works.
			for(int i = 0; i < 2; i++)
			{
				visuals.transform.position = arPositions[i];
				string strSpawn = strCaptureConsole(visuals.Spawn);

				Assert.True(visuals.gameObject.activeInHierarchy);
				Assert.Contains("ParticleSystem SpawnVfx plays", strSpawn);
				Assert.Contains($"AudioClip SpawnClip sounds at {arPositions[i]}", strSpawn);

				string strDespawn = strCaptureConsole(visuals.Despawn);

				Assert.False(visuals.gameObject.activeSelf);
				// Despawn is expected to move the despawn effect out of the character before the
				// character deactivates.
				Assert.Null(m_despawnVfx.transform.parent);
				Assert.Contains($"ParticleSystem DespawnVfx plays at {arPositions[i]}", strDespawn);
				Assert.Contains($"AudioClip DespawnClip sounds at {arPositions[i]}", strDespawn);
				// Disabling destroyed the bound behaviour; the next spawn binds a fresh one.
				Assert.True(firstSMB == null);
			}
		}

		[Fact]
		public void SpawnUnderInactiveParentActivatesButPlaysNeitherEffectNorSound()
		{
			GameObject goParent = new GameObject("Parent");
			// Under an inactive parent, Spawn sets activeSelf but the character is not active in
			// the hierarchy, and no effect or sound is expected.
			goParent.SetActive(false);
			DialogueCharacterVisuals visuals = CreateCharacter(goParent);

			string strOutput = strCaptureConsole(visuals.Spawn);

			Assert.True(visuals.gameObject.activeSelf);
			Assert.DoesNotContain("SpawnVfx", strOutput);
			Assert.DoesNotContain("SpawnClip", strOutput);
		}

		[Fact]
		public void LoadedConfigurationBindsTheAnimatorsNewBehaviours()
		{
			DialogueCharacterVisuals visuals = CreateCharacter();
			visuals.Spawn();
			// The loaded configuration brings a controller with new behaviour instances.
			m_animator.AddState("triggerDespawn", ScriptableObject.CreateInstance<DialogueCharacterAnimatorSMB>());
			m_animator.GetComponent<CustomizableCharacter>().LoadConfiguration(new CharacterCustomizationSaveData());

			string strOutput = strCaptureConsole(visuals.Despawn);

			Assert.False(visuals.gameObject.activeSelf);
			Assert.Contains("AudioClip DespawnClip sounds", strOutput);
		}

		[Fact]
		public void TextIsInSelectedOrGivenLocaleAndRawWithoutEntry()
		{
			Locale localeEn = Locale.CreateLocale("en");
			Locale localeDe = Locale.CreateLocale("de");
			// Each locale gets its own "greeting" entry in the "Dialogues" table.
			LocalizationSettings.StringDatabase.GetTable("Dialogues", localeEn).AddEntry("greeting", "Hello");
			LocalizationSettings.StringDatabase.GetTable("Dialogues", localeDe).AddEntry("greeting", "Hallo");
			DialogueText text = new DialogueText(new LocalizedString("Dialogues", "greeting"));
			DialogueLine line = new DialogueLine();
			Host.SetField(line, "m_customLocalizedString", new CustomLocalizedString(new LocalizedString("Dialogues", "greeting")));
			DialogueLine rawLine = new DialogueLine("Raw");
			// A raw text whose string names an entry no table holds.
			DialogueLine missingLine = new DialogueLine("Missing");
			// The line's string points at an entry that no table holds, so the raw text "Missing"
			// is expected even when a locale is given.
			Host.SetField(missingLine.CustomLocalizedString, "m_localizedString", new LocalizedString("Dialogues", "none"));

			LocalizationSettings.SelectedLocale = localeEn;

			Assert.Equal("Hello", text.strGetLocalizedText());
			Assert.Equal("Hello", line.strGetLocalizedText());
			// Passing a locale overrides the selected one for that call only.
			Assert.Equal("Hallo", line.strGetLocalizedText(localeDe));
			Assert.Equal("Raw", rawLine.strGetLocalizedText());
			Assert.Equal("Missing", missingLine.strGetLocalizedText(localeDe));
			Assert.Equal("Raw", new DialogueText("Raw").strGetLocalizedText());

			// Switching the selected locale changes the result of the same objects without
			// rebuilding them.
			LocalizationSettings.SelectedLocale = localeDe;

			Assert.Equal("Hallo", text.strGetLocalizedText());
			Assert.Equal("Hallo", line.strGetLocalizedText());
		}
	}
}
