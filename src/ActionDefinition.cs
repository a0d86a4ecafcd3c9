/*
 * Holds one fixed ActionDefinition per WorkAction in a static dictionary that is built on first
 * use. The first call to For or All runs Initialise, which fills the table through Add, and Add
 * also derives each entry's name. Every later lookup returns the same shared instances, so
 * changing a field on a returned definition changes it for every caller. GetPrettyName turns the
 * action into a localization key.
 */
using System.Collections.Generic;
using Cat.Localization;

/// <summary>
/// The fixed properties of a building action: workers it needs, the turns it takes when its
/// building definition does not say, and how the player may interrupt it. One per WorkAction;
/// the table below holds the values.
/// </summary>
public class ActionDefinition
{
    /// <summary>
    /// This is the key of the table. Add reads it to build name and to store the entry, so it must
    /// be set in the initializer before Add runs.
    /// </summary>
    public WorkAction action;
    public string name;
    /// <summary>
    /// Growth sets 2 here; every other action keeps the default of 1.
    /// </summary>
    public int NeededWorkers = 1;
    /// <summary>
    /// Only Execution and Exile set this.
    /// </summary>
    public bool NeededWorkersOnlyToStart;
    /// <summary>Turns the action takes when the building definition gives none.</summary>
    public int defaultTurns = 1;
    public bool isGain;
    public bool important;
    public bool canPauseMidAction;
    /// <summary>
    /// Rollback is allowed by default. Build, Plant, Rebuild and Execution turn it off, and
    /// Execution also replaces the reason key below.
    /// </summary>
    public bool canRollbackMidAction = true;
    public string noRollbackReason = "norollback_action";
    public bool requiresPlayerInput;
    public bool useGenericActionKey = true;

    /// <summary>
    /// This stays null until the first For or All, which both check it before reading.
    /// </summary>
    private static Dictionary<WorkAction, ActionDefinition> all;

    public static ActionDefinition For(WorkAction action)
    {
        if (all == null) Initialise();
        // A WorkAction that Initialise never added has no entry here, so the result is whatever
        // SafeGet gives for a missing key.
        return all.SafeGet(action);
    }

    public static IEnumerable<ActionDefinition> All
    {
        get
        {
            if (all == null) Initialise();
            return all.Values;
        }
    }

    private static void Initialise()
    {
        // Each call builds a fresh dictionary, so running Initialise again would replace every
        // definition with new instances.
        all = new Dictionary<WorkAction, ActionDefinition>();
        Add(new ActionDefinition { action = WorkAction.Build, canRollbackMidAction = false });
        Add(new ActionDefinition { action = WorkAction.Plant, canRollbackMidAction = false });
        Add(new ActionDefinition { action = WorkAction.Rebuild, canRollbackMidAction = false });
        Add(new ActionDefinition { action = WorkAction.Repair, important = true, canPauseMidAction = true });
        Add(new ActionDefinition { action = WorkAction.Dismantle, isGain = true });
        Add(new ActionDefinition { action = WorkAction.ClearRuins, isGain = true, important = true });
        Add(new ActionDefinition { action = WorkAction.Task, canPauseMidAction = true });
        Add(new ActionDefinition { action = WorkAction.Growth, NeededWorkers = 2, canPauseMidAction = true });
        Add(new ActionDefinition { action = WorkAction.TrainProfession, defaultTurns = 2, canPauseMidAction = true, useGenericActionKey = false });
        Add(new ActionDefinition { action = WorkAction.CureCSS, useGenericActionKey = false });
        Add(new ActionDefinition { action = WorkAction.CureBSS, canPauseMidAction = true });
        Add(new ActionDefinition { action = WorkAction.Execution, NeededWorkersOnlyToStart = true, canRollbackMidAction = false, noRollbackReason = "norollback_execution", useGenericActionKey = false });
        Add(new ActionDefinition { action = WorkAction.CorpseBury, useGenericActionKey = false });
        Add(new ActionDefinition { action = WorkAction.Exile, NeededWorkersOnlyToStart = true, useGenericActionKey = false });
        Add(new ActionDefinition { action = WorkAction.Pyre, useGenericActionKey = false });
        Add(new ActionDefinition { action = WorkAction.Imprison, useGenericActionKey = false });
        Add(new ActionDefinition { action = WorkAction.CheckGinormousStatus, NeededWorkers = 1 });
    }

    private static void Add(ActionDefinition def)
    {
        // For example, WorkAction.Build gives the name "Action_Build", which ToString then
        // returns.
        def.name = "Action_" + def.action;
        // The indexer is assigned rather than Add called, so a second Add for the same action
        // replaces the first instead of throwing.
        all[def.action] = def;
    }

    public string GetPrettyName(bool forceNoColor = false)
    {
        // The key is the lower-cased enum name; for example, ClearRuins gives "action_clearruins".
        return LocalizationEngine.GetText("action_" + action.ToString().ToLower());
    }

    public override string ToString()
    {
        return name;
    }
}
