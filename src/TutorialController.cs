using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial's sections, completed one after the other. Outside the tutorial (Config.IN_TUTORIAL_ANY
/// off, or not enabled) every section counts as completed, so nothing waits for it.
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

    private readonly HashSet<TutorialSection> completed = new HashSet<TutorialSection>();

    public TutorialInstance CurrentInstance { get; private set; }

    public bool IsEnabled()
    {
        return tutorialEnabled && Config.IN_TUTORIAL_ANY;
    }

    public bool IsSectionCompleted(TutorialSection section)
    {
        return !IsEnabled() || completed.Contains(section);
    }

    /// <summary>
    /// The tutorial has reached the events: the balances and predictions show.
    /// </summary>
    public bool TutorialCanSeeEvents
    {
        get { return IsEnabled() && completed.Contains(TutorialSection.FirstEventPredicted); }
    }

    /// <summary>
    /// A tutorial step is on screen.
    /// </summary>
    public bool IsCurrentlyShowing()
    {
        return IsEnabled() && CurrentInstance != null && CurrentInstance.IsShown;
    }

    public void SetCurrent(TutorialInstance instance)
    {
        CurrentInstance = instance;
    }
}
