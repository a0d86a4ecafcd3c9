using System;
using UnityEngine;

/// <summary>
/// The action a building is currently doing, saved with the building: the action, its parameter,
/// the turns it still needs, and whether it is paused.
/// </summary>
[Serializable]
public class ActionChoice
{
    public static bool VERBOSE_ASSIGN_ACTIONS = false;

    public WorkAction action = WorkAction.NONE;
    public int param;
    public int remainingTurns;
    public bool paused;

    /// <summary>
    /// The definition the action is about (a special state to cure, a profession...), if any.
    /// </summary>
    [NonSerialized]
    public GameElementDefinition ged;

    public ActionAssignment ActionAssignment
    {
        get { return new ActionAssignment(action, param); }
    }

    public ActionDefinition Definition
    {
        get { return ActionDefinition.For(action); }
    }

    public Sprite Icon
    {
        get { return SpritesHandler.Instance.GetIcon(action); }
    }

    /// <summary>
    /// Sets the action. The remaining turns are the given turns, or the override when set; with
    /// neither, the turns stay as they were for the same action and start at 0 for a new one.
    /// </summary>
    public void AssignAction(WorkAction action, int param = 0, GameElementDefinition ged = null, int nTurns = 0, int overridePenalization = 0)
    {
        if (VERBOSE_ASSIGN_ACTIONS)
        {
            Debug.Log($"AssignAction {action} param {param} ged {ged} turns {nTurns} override {overridePenalization}");
        }
        bool sameAction = this.action == action && this.param == param;
        this.action = action;
        this.param = param;
        if (ged != null || !sameAction)
        {
            this.ged = ged;
        }
        paused = false;
        if (overridePenalization > 0)
        {
            remainingTurns = overridePenalization;
        }
        else if (nTurns > 0)
        {
            remainingTurns = nTurns;
        }
        else if (!sameAction)
        {
            remainingTurns = 0;
        }
    }

    public void ClearAction()
    {
        action = WorkAction.NONE;
        param = 0;
        remainingTurns = 0;
        paused = false;
        ged = null;
    }

    public bool HasAction()
    {
        return action != WorkAction.NONE;
    }

    /// <summary>
    /// Any action other than plain use.
    /// </summary>
    public bool HasSpecialAction()
    {
        return action != WorkAction.NONE && action != WorkAction.Use;
    }

    /// <summary>
    /// Actions that count their own turns (not use, not the build actions).
    /// </summary>
    public bool HasParametricAction()
    {
        return action.IsParametricAction();
    }

    public bool HasAsCurrentAction(WorkAction workAction)
    {
        return action == workAction;
    }

    public void PauseAction()
    {
        paused = true;
    }

    public void ResumeAction()
    {
        paused = false;
    }

    public bool IsPaused()
    {
        return paused;
    }

    public override string ToString()
    {
        return $"{action}({param}) {remainingTurns} turns{(paused ? " paused" : "")}";
    }
}
