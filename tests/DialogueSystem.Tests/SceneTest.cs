/*
 * Base class for scene tests. xUnit calls Dispose after each test, which resets the host, the
 * dialogue handler's statics and the shop's static state. The helpers build what the inspector
 * would set up, such as conditions, condition lists, database references, flows and speaker
 * states, by writing private fields through Host.SetField. strCaptureConsole returns what an
 * action writes to the console.
 */
using System;
using System.IO;
using System.Reflection;
using ELLEDEX.Database;
using ELLEDEX.DialogueSystem;
using ELLEDEX.PlayerProgression.Conditions;
using ELLEDEX.Shop;
using UnityEngine;
using Xunit;

// The stand-in engine and the DialogueHandler are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELLEDEX.Tests
{
	/// <summary>
	/// Unloads everything and resets the static state after each test.
	/// </summary>
	public abstract class SceneTest : IDisposable
	{
		public virtual void Dispose()
		{
			Host.Reset();
			DialogueHandler.ClearStatics();
			// This private flag is set back to true so that the next test starts with camera focus
			// enabled for forced dialogues.
			SetStatic(typeof(DialogueHandler), "s_bForcedDialogueEnableCameraFocusEvent", true);
			// The shop keeps static state as well; it is cleared and any open shop is closed, so
			// the next test starts with no shop open.
			ShopManager.s_bUseCameraPresentation = false;
			ShopManager.s_shopClosedEvent = null;
			ShopManager.CloseShop();
		}

		private static void SetStatic(Type _type, string _strField, object _value)
		{
			// Only private static fields are found; a wrong name makes GetField return null, and
			// the call then throws.
			_type.GetField(_strField, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, _value);
		}

		protected static string NewGuid() => Guid.NewGuid().ToString("N");

		/// <summary>
		/// The comparer and value arrive as objects and are written into the condition's private
		/// comparer and compare-value fields.
		/// </summary>
		protected static T Condition<T>(object _eComparer, object _value) where T : new()
		{
			T condition = new T();
			Host.SetField(condition, "m_eTComparer", _eComparer);
			Host.SetField(condition, "m_eTCompareValue", _value);
			return condition;
		}

		protected static ProgressionMilestoneDataConditionList Conditions(params IProgressionMilestoneDataCondition[] _arConditions)
		{
			// The conditions go into m_liConditions as a new list copied from the array.
			ProgressionMilestoneDataConditionList conditionList = new ProgressionMilestoneDataConditionList(true);
			Host.SetField(conditionList, "m_liConditions", new System.Collections.Generic.List<IProgressionMilestoneDataCondition>(_arConditions));
			return conditionList;
		}

		protected static ScriptableObjectDatabaseEntryReference<T> Reference<T>(string _strGuid) where T : ScriptableObject
		{
			ScriptableObjectDatabaseEntryReference<T> reference = new ScriptableObjectDatabaseEntryReference<T>();
			Host.SetField(reference, "m_strGUID", _strGuid);
			return reference;
		}

		/// <summary>
		/// A flow with condition lists, as the inspector sets it up.
		/// </summary>
		protected static DialogueFlow Flow(Dialogue_SO _firstEncounterDialogueSO, Dialogue_SO _loopDialogueSO,
			ProgressionMilestoneDataConditionList _firstEncounterConditions = null, ProgressionMilestoneDataConditionList _loopConditions = null)
		{
			// A null condition list leaves that field null.
			DialogueFlow dialogueFlow = new DialogueFlow(_firstEncounterDialogueSO, _loopDialogueSO);
			Host.SetField(dialogueFlow, "m_firstEncounterDialogueConditions", _firstEncounterConditions);
			Host.SetField(dialogueFlow, "m_loopDialogueConditions", _loopConditions);
			return dialogueFlow;
		}

		protected static DialogueSpeakerState_SO State(params DialogueFlow[] _arDialogueFlows)
		{
			DialogueSpeakerState_SO stateSO = ScriptableObject.CreateInstance<DialogueSpeakerState_SO>();
			Host.SetField(stateSO, "m_arDialogueFlows", _arDialogueFlows);
			return stateSO;
		}

		/// <summary>
		/// What the action writes to standard output and standard error.
		/// </summary>
		public static string strCaptureConsole(Action _action)
		{
			// Output and error go to the same StringWriter, so logs and errors come out in call
			// order. The finally restores the old writers even when the action throws, and the
			// exception then propagates with no result.
			TextWriter previousOut = Console.Out;
			TextWriter previousError = Console.Error;
			StringWriter writer = new StringWriter();
			Console.SetOut(writer);
			Console.SetError(writer);
			try
			{
				_action();
			}
			finally
			{
				Console.SetOut(previousOut);
				Console.SetError(previousError);
			}
			return writer.ToString();
		}
	}
}
