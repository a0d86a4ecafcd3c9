using Cat.Localization;
using UnityEngine;

/// <summary>
/// Error and feedback popper: tells the player why an action cannot be done (a text popped at the
/// cursor) and gives the feedback of an action done or refused on a building.
/// </summary>
public class EH : BasicSingleton<EH>
{
    /// <summary>
    /// The last text popped (also written to the log).
    /// </summary>
    public string LastMessage { get; private set; }

    public void Pop(string key, params string[] parameters)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        LastMessage = LocalizationEngine.GetText(key, parameters);
        Debug.Log("EH: " + LastMessage);
        if (Game.I != null && Game.I.cursorGui != null)
        {
            Game.I.cursorGui.PopRawText(LastMessage);
        }
        if (Game.I != null && Game.I.audioController != null)
        {
            Game.I.audioController.Play("ui_error", type: SfxType.UI);
        }
    }

    /// <summary>
    /// The action needs workers that are not free.
    /// </summary>
    public void Pop_NoWorker(WorkAction action, Building building, int nWorkers)
    {
        Pop(nWorkers > 1 ? "noworkers_n" : "noworker", action.ToString(), nWorkers.ToString());
    }

    public static void ActCorrect(Building building, float pitchOffset = 0f)
    {
        if (building != null)
        {
            building.Pulse(PulseType.Correct);
        }
        if (Game.I != null && Game.I.audioController != null)
        {
            Game.I.audioController.Play("act_correct", 0f, pitchOffset, type: SfxType.UI);
        }
    }

    public static void ActError(Building building)
    {
        if (building != null)
        {
            building.Pulse(PulseType.Error);
        }
        if (Game.I != null && Game.I.audioController != null)
        {
            Game.I.audioController.Play("act_error", type: SfxType.UI);
        }
    }
}
