/*
 * Condition types that test dialogue progress and dialogue mode, for both the progression
 * milestone and the encounter condition systems. Each one works out its met state on demand. It
 * compares a save-data lookup, a speaker flag or the global dialogue-mode flag against its
 * comparer. StartEventListener subscribes to the matching static or speaker event, and
 * StopEventListener removes the same handler, so the two are meant to be called as a pair. Every
 * handler ignores the event argument and calls UpdateEventBasedConditionMetState, so a
 * notification about an unrelated dialogue or speaker also triggers a refresh.
 */
using ELLEDEX.PlayerProgression.Conditions;
using ELLEDEX.DataConditions;
using ELLEDEX.DataConditions.GenericDataConditionComparers;
using ELLEDEX.Encounter.DataConditions;
using ELLEDEX.PlayerProgression;
using ELLEDEX.Database;

namespace ELLEDEX.DialogueSystem
{
    public class FirstEncounterDialogueSeenCondition : ProgressionMilestoneDataConditionBase<HasComparer, ScriptableObjectDatabaseEntryReference<Dialogue_SO>>
    {
        protected override bool bNeedsEventListenerTarget => false;

        /// <summary>
        /// Looks up whether the referenced first-encounter dialogue has been seen. has returns that
        /// answer and hasNot returns its negation; any other comparer value throws.
        /// </summary>
        protected override bool bGetConditionMetStateInternal(PlayerProgressionConditionMockClass _checkTarget, PlayerProgressionConditionMockClass _checkSource = null)
        {
            switch (m_eTComparer)
            {
                case HasComparer.has:
                    return ProgressionSaveData.bHasSeenFirstEncounterDialogue(m_eTCompareValue);
                case HasComparer.hasNot:
                    return !ProgressionSaveData.bHasSeenFirstEncounterDialogue(m_eTCompareValue);
                default:
                    throw new System.NotImplementedException();
            }
        }

        protected override void StartEventListener()
        {
            // Subscribes only when the reference points at an entry with a non-empty GUID, so an
            // unset reference gets no subscription. StopEventListener applies the same test, so it
            // removes only a handler this method could have added.
            if(m_eTCompareValue != null && !string.IsNullOrEmpty(m_eTCompareValue.strGUID))
            {
                ProgressionSaveData.OnFirstEncounterDialogueSeen += OnFirstEncounterDialogueSeen;
            }
        }

        private void OnFirstEncounterDialogueSeen(string obj)
        {
            UpdateEventBasedConditionMetState();
        }

        protected override void StopEventListener()
        {
            if (m_eTCompareValue != null && !string.IsNullOrEmpty(m_eTCompareValue.strGUID))
            {
                ProgressionSaveData.OnFirstEncounterDialogueSeen -= OnFirstEncounterDialogueSeen;
            }
        }
    }

    public class FirstEncounterDialogueSeenCollectionCondition : ProgressionCollectionConditionBase<HasComparer, ScriptableObjectDatabaseEntryReference<Dialogue_SO>>
    {
        protected override bool bNeedsEventListenerTarget => false;

        /// <summary>
        /// Called once per collection element. A null element returns true whatever the comparer
        /// is. Any other element gets the same has/hasNot lookup as the single-dialogue condition,
        /// and an unknown comparer throws.
        /// </summary>
        protected override bool bCheckCollectionElement(ScriptableObjectDatabaseEntryReference<Dialogue_SO> _checkValue)
        {
            if(_checkValue == null)
            {
                return true;
            }

            switch (m_eTComparer)
            {
                case HasComparer.has:
                    return ProgressionSaveData.bHasSeenFirstEncounterDialogue(_checkValue);
                case HasComparer.hasNot:
                    return !ProgressionSaveData.bHasSeenFirstEncounterDialogue(_checkValue);
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Unlike the single-dialogue variant, this subscribes unconditionally, without checking
        /// any reference.
        /// </summary>
        protected override void StartEventListener()
        {
            ProgressionSaveData.OnFirstEncounterDialogueSeen += OnFirstEncounterDialogueSeen;
        }

        private void OnFirstEncounterDialogueSeen(string obj)
        {
            UpdateEventBasedConditionMetState();
        }

        protected override void StopEventListener()
        {
            ProgressionSaveData.OnFirstEncounterDialogueSeen -= OnFirstEncounterDialogueSeen;
        }
    }

    public class EncounteredDialogueSpeakerCondition : ProgressionMilestoneDataConditionBase<HasComparer, ScriptableObjectDatabaseEntryReference<DialogueSpeakerData_SO>>
    {
        protected override bool bGetConditionMetStateInternal(PlayerProgressionConditionMockClass _checkTarget, PlayerProgressionConditionMockClass _checkSource = null)
        {
            // Compares the lookup with whether the comparer is has. For a speaker already
            // encountered, has gives true == true, so it is met, while hasNot gives true == false,
            // so it is not met. Any comparer other than has behaves like hasNot instead of
            // throwing.
            return ProgressionSaveData.bHasEncounteredDialogueSpeaker(m_eTCompareValue) == (m_eTComparer == HasComparer.has);
        }

        protected override void StartEventListener()
        {
            ProgressionSaveData.OnDialogueSpeakerEncountered += OnDialogueSpeakerEncountered;
        }

        private void OnDialogueSpeakerEncountered(string obj)
        {
            UpdateEventBasedConditionMetState();
        }

        protected override void StopEventListener()
        {
            ProgressionSaveData.OnDialogueSpeakerEncountered -= OnDialogueSpeakerEncountered;
        }
    }

    public class HasAnyDialogueCondition : ProgressionMilestoneDataConditionBase<HasComparer, DialogueSpeaker>
    {
        protected override bool bGetConditionMetStateInternal(PlayerProgressionConditionMockClass _checkTarget, PlayerProgressionConditionMockClass _checkSource = null)
        {
            // With a null speaker the left side is a null bool?, which equals neither true nor
            // false. The condition is therefore unmet for both has and hasNot.
            return (m_eTCompareValue?.bHasAnyDialogue == (m_eTComparer == HasComparer.has));
        }

        protected override void StartEventListener()
        {
            // Listens to the referenced speaker's own change event rather than a static one. A
            // null speaker gets no subscription, and StopEventListener applies the same null
            // check.
            if(m_eTCompareValue != null)
            {
                m_eTCompareValue.OnHasAnyDialogueChanged += OnHasAnyDialogueChanged;
            }
        }

        private void OnHasAnyDialogueChanged(bool obj)
        {
            UpdateEventBasedConditionMetState();
        }

        protected override void StopEventListener()
        {
            if(m_eTCompareValue != null)
            {
                m_eTCompareValue.OnHasAnyDialogueChanged -= OnHasAnyDialogueChanged;
            }
        }
    }

    public class HasFirstEncounterDialogueCondition : ProgressionMilestoneDataConditionBase<HasComparer, DialogueSpeaker>
    {
        protected override bool bGetConditionMetStateInternal(PlayerProgressionConditionMockClass _checkTarget, PlayerProgressionConditionMockClass _checkSource = null)
        {
            // Handles a null speaker the same way as HasAnyDialogueCondition: with no speaker the
            // condition is unmet for either comparer.
            return (m_eTCompareValue?.bHasFirstEncounterDialogue == (m_eTComparer == HasComparer.has));
        }

        protected override void StartEventListener()
        {
            if (m_eTCompareValue != null)
            {
                m_eTCompareValue.OnHasFirstEncounterDialogueChanged += OnHasFirstEncounterDialogueChanged;
            }
        }

        private void OnHasFirstEncounterDialogueChanged(bool obj)
        {
            UpdateEventBasedConditionMetState();
        }

        protected override void StopEventListener()
        {
            if (m_eTCompareValue != null)
            {
                m_eTCompareValue.OnHasFirstEncounterDialogueChanged -= OnHasFirstEncounterDialogueChanged;
            }
        }
    }

    public class IsInDialogueModeCondition : EncounterDataConditionBase<IsComparer, VoidComparer>
    {
        protected override bool bGetConditionMetStateInternal(Encounter.Encounter _checkTarget, Encounter.Encounter _checkSource = null)
        {
            // Reads the static dialogue-mode flag and ignores both encounters. is_ is met while in
            // dialogue mode, and any other comparer is met while outside it.
            return DialogueHandler.bIsInDialogueMode == (m_eTComparer == IsComparer.is_);
        }

        protected override void StartEventListener()
        {
            DialogueHandler.OnIsInDialogueChanged += OnIsInDialogueChanged;
        }

        private void OnIsInDialogueChanged(bool _bIsInDialogue)
        {
            UpdateEventBasedConditionMetState();
        }

        protected override void StopEventListener()
        {
            DialogueHandler.OnIsInDialogueChanged -= OnIsInDialogueChanged;
        }
    }

    /// <summary>
    /// Runs the same test as IsInDialogueModeCondition, but on the progression milestone base
    /// instead of the encounter base, so the target and source are progression mock objects.
    /// </summary>
    public class DialogueModeCondition : ProgressionMilestoneDataConditionBase<IsComparer, VoidComparer>
    {
        protected override bool bGetConditionMetStateInternal(PlayerProgressionConditionMockClass _checkTarget, PlayerProgressionConditionMockClass _checkSource = null)
        {
            return DialogueHandler.bIsInDialogueMode == (m_eTComparer == IsComparer.is_);
        }

        protected override void StartEventListener()
        {
            DialogueHandler.OnIsInDialogueChanged += OnIsInDialogueChanged;
        }

        private void OnIsInDialogueChanged(bool _bIsInDialogue)
        {
            UpdateEventBasedConditionMetState();
        }

        protected override void StopEventListener()
        {
            DialogueHandler.OnIsInDialogueChanged -= OnIsInDialogueChanged;
        }
    }
}
