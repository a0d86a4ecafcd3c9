using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial's sections, completed one after the other. Outside the tutorial (Config.IN_TUTORIAL_ANY
/// off, or not enabled) every section counts as completed, so nothing waits for it. The completed sections
/// are kept in the player's profile, so a later tutorial story shows only the steps not done yet.
/// </summary>
public class TutorialController : MonoBehaviour
{
    public enum TutorialSection
    {
        Start1,
        FirstEventPredicted,
        RiskArrival,
        Protection
    }

    public bool tutorialEnabled = true;

    /// <summary>
    /// In the tutorial, predictions start after this many turns.
    /// </summary>
    public int turnsBeforePredictionsStart = 3;

    private List<TutorialSection> Completed
    {
        get { return Game.I.PlayerProfileData.saveData.completedTutorialSections; }
    }

    public TutorialInstance CurrentInstance { get; private set; }

    public bool IsEnabled()
    {
        return tutorialEnabled && Config.IN_TUTORIAL_ANY;
    }

    public bool IsSectionCompleted(TutorialSection section)
    {
        return !IsEnabled() || Completed.Contains(section);
    }

    /// <summary>
    /// The tutorial has reached the events: the balances and predictions show.
    /// </summary>
    public bool TutorialCanSeeEvents
    {
        get { return IsEnabled() && Completed.Contains(TutorialSection.FirstEventPredicted); }
    }

    /// <summary>
    /// A tutorial step is on screen.
    /// </summary>
    public bool IsCurrentlyShowing()
    {
        return IsEnabled() && CurrentInstance != null && CurrentInstance.IsShown();
    }

    public void SetCurrent(TutorialInstance instance)
    {
        CurrentInstance = instance;
    }

    /// <summary>
    /// The step closed completes its section.
    /// </summary>
    public void CompleteSection(TutorialSection section)
    {
        CurrentInstance = null;
        if (!Completed.Contains(section))
        {
            Completed.Add(section);
            Game.I.PlayerProfileData.Save();
        }
        StopWhenCompleted();
    }

    /// <summary>
    /// After the last section the story goes on as a normal one.
    /// </summary>
    private bool StopWhenCompleted()
    {
        if (Completed.Count < System.Enum.GetValues(typeof(TutorialSection)).Length)
        {
            return false;
        }
        GConfig.I.StopTutorial();
        return true;
    }

    /// <summary>
    /// Once the story has reached the first section not completed, its hint shows: at the start, at the first
    /// prediction, at the first event's arrival, and the day after it the protection.
    /// </summary>
    public void Refresh()
    {
        if (!IsEnabled() || IsCurrentlyShowing() || StopWhenCompleted())
        {
            return;
        }
        foreach (var hint in FindObjectsOfType<InstructionMessage>(true))
        {
            if (hint.triggersTutorial && !IsSectionCompleted(hint.tutorialInstance.section) && IsReached(hint.tutorialInstance.section))
            {
                Game.I.instructionsHandler.UnlockHint(hint.GetInstructionName());
                Game.I.instructionsHandler.TriggerPlayHints();
                return;
            }
        }
    }

    private bool IsReached(TutorialSection section)
    {
        if (section > TutorialSection.Start1 && !IsSectionCompleted(section - 1))
        {
            return false;
        }
        switch (section)
        {
            case TutorialSection.FirstEventPredicted:
                return Game.I.eventController.GetAllPredictionsInQueue().Exists(p => p.ArrivesInVisionRange);
            case TutorialSection.RiskArrival:
                return Game.I.eventController.AnEventHasBeenSeen();
            default:
                return true;
        }
    }
}
