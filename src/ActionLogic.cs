using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The logic of one building action (build, repair, dismantle, clear ruins, task, cure...). One
/// shared instance per action lives in BuildingsHandler.ActionLogicsDict; GetActionLogic binds it
/// to the building and parameter asked for. An action costs what Cost says (resources paid, or
/// received for gain actions), books its workers, counts down its turns in the building's
/// ActionChoice, and CompletePerform applies its effect when the turns are over.
/// </summary>
public class ActionLogic
{
    public static bool ALLOW_PAUSING_ACTIONS = true;

    public Building building;
    public int Param;
    public ActionDefinition Definition;

    protected MapTerrain targetTerrain;

    private readonly List<Creature> workerAndTargetCreatures = new List<Creature>();

    public ActionLogic(ActionDefinition definition)
    {
        Definition = definition;
    }

    public WorkAction Action
    {
        get { return Definition.action; }
    }

    public ActionAssignment ActionAssignment
    {
        get { return new ActionAssignment(Action, Param); }
    }

    /// <summary>
    /// The definition the action is about: the one kept in the building's action choice when the
    /// building is doing this action, else the task being performed, else none.
    /// </summary>
    public virtual GameElementDefinition GED
    {
        get
        {
            if (building == null) return null;
            if (building.ActionChoice.action == Action && building.ActionChoice.ged != null) return building.ActionChoice.ged;
            if (Action == WorkAction.Task) return building.actionBuildingDef != null ? building.actionBuildingDef : building.definition;
            return null;
        }
    }

    public bool IsGainAction => Definition.isGain;
    public bool Important => Definition.important;
    public bool CanPauseMidAction => Definition.canPauseMidAction;
    public bool CanRollbackMidAction => Definition.canRollbackMidAction;
    public string NoRollbackReason => Definition.noRollbackReason;
    public bool RequiresPlayerInput => Definition.requiresPlayerInput;
    public bool UseGenericActionKey => Definition.useGenericActionKey;

    /// <summary>
    /// The building's workers followed by its target creatures. The list is shared; copy it to keep
    /// it.
    /// </summary>
    public List<Creature> WorkerAndTargetCreatures
    {
        get
        {
            workerAndTargetCreatures.Clear();
            if (building != null)
            {
                for (int i = 0; i < building.workerPips.Count; i++) workerAndTargetCreatures.Add(building.workerPips[i]);
                for (int i = 0; i < building.targetCreatures.Count; i++) workerAndTargetCreatures.Add(building.targetCreatures[i]);
            }
            return workerAndTargetCreatures;
        }
    }

    public void SetTargets(MapTerrain terrain, Building target, Creature creature, Building performer)
    {
        targetTerrain = terrain;
        if (performer != null) building = performer;
    }

    /// <summary>
    /// The turns and resources of the action for the bound building. Build actions take their
    /// definition's build cost (turns and resources); repair, dismantling and clearing take the
    /// definition's resources; a task takes its task definition's build cost.
    /// </summary>
    public virtual ActionCost Cost(bool withModifiers = false)
    {
        if (building == null || building.definition == null)
        {
            return new ActionCost(Definition.defaultTurns, null);
        }
        BuildingDefinition def = building.definition;
        switch (Action)
        {
            case WorkAction.Build:
            case WorkAction.Plant:
            case WorkAction.Rebuild:
                return def.BuildCost;
            case WorkAction.Repair:
                return new ActionCost(Definition.defaultTurns, def.RepairingResources);
            case WorkAction.Dismantle:
            case WorkAction.ClearRuins:
                return new ActionCost(Definition.defaultTurns, def.DismantlingResources);
            case WorkAction.Task:
                BuildingDefinition taskDef = building.actionBuildingDef != null ? building.actionBuildingDef : def;
                return taskDef.BuildCost;
            default:
                return new ActionCost(Definition.defaultTurns, null);
        }
    }

    /// <summary>
    /// Whether the bound building offers this action in its current state.
    /// </summary>
    public virtual bool SupportsAction(bool pop)
    {
        Building b = building;
        if (b == null) return false;
        switch (Action)
        {
            case WorkAction.Build:
            case WorkAction.Plant:
                return b.IsWip || b.IsState(BuildingState.Planned);
            case WorkAction.Rebuild:
                return b.IsRuined && !b.definition.IsPlanted;
            case WorkAction.Repair:
                return b.IsBuilt && b.IsDamaged && !b.IsRuined;
            case WorkAction.Dismantle:
                return b.IsBuilt && !b.definition.IsTask();
            case WorkAction.ClearRuins:
                return b.IsRuined;
            case WorkAction.Task:
                return b.definition.IsTask() || b.actionBuildingDef != null;
            case WorkAction.CureBSS:
                return b.IsBuilt && b.HasAnySpecialState();
            case WorkAction.TrainProfession:
                return b.IsBuilt && b.IsProfessionalBuilding();
            case WorkAction.Growth:
                return b.IsBuilt && b is BuildingDwelling && !((BuildingDwelling)b).GrowthBlocked;
            default:
                return b.IsBuilt && b.HasAsCustomAction(Action);
        }
    }

    /// <summary>
    /// The building is free for a new action, has the workers and can pay the cost.
    /// </summary>
    public virtual bool CouldPerform(bool pop)
    {
        if (!SupportsAction(pop)) return false;
        // One special action at a time; one already running is not taken up (or paid) again.
        if (building.ActionChoice.HasSpecialAction() && !ActionUtils.IsBuildAction(building.ActionChoice.action)) return false;
        if (!building.CanUseForActions && Action != WorkAction.CureBSS) return false;
        if (Definition.NeededWorkers > 0 && !building.CheckWorkersAreAvailable(Action, Param, pop)) return false;
        if (!IsGainAction && !Game.I.resourcesHandler.CheckCanPayCost(Cost(true).Resources, pop)) return false;
        return true;
    }

    /// <summary>
    /// Pays the cost (or books the gain), then books the workers and starts the action on the
    /// building. The turns are counted down from the action's cost.
    /// </summary>
    public virtual bool TryPerform(bool pop = false)
    {
        if (!CouldPerform(pop)) return false;
        Building b = building;
        ActionCost cost = Cost(true);
        if (IsGainAction)
        {
            b.ReserveGaining(Action, cost.Resources);
        }
        else if (cost.Resources.Count > 0)
        {
            b.PayResources(Action, cost.Resources);
        }
        b.ActionChoice.AssignAction(Action, Param, GED, cost.Turns);
        b.PerformAction(Action, Param, () => { }, Definition.NeededWorkers);
        OnPerformed(b);
        return true;
    }

    /// <summary>
    /// Runs once the action has been taken up.
    /// </summary>
    protected virtual void OnPerformed(Building b)
    {
        if (Action == WorkAction.Dismantle)
        {
            b.Action_Dismantle();
        }
    }

    public virtual bool CanPipPerformActionInBuilding(Pipo pipo)
    {
        if (pipo == null) return false;
        if (Action == WorkAction.TrainProfession) return !pipo.IsProfessional;
        if (Action == WorkAction.Growth) return pipo.CanProcreateInside(building);
        return pipo.IsHandyman;
    }

    public bool HasWorkersForThis()
    {
        if (Definition.NeededWorkers <= 0) return true;
        return building != null && building.CheckWorkersAreAvailable(Action, Param);
    }

    /// <summary>
    /// Player input needed before the action starts; none by default.
    /// </summary>
    public virtual IEnumerator PlayerInputCO()
    {
        yield break;
    }

    /// <summary>
    /// Plays the end of the action, then runs onComplete.
    /// </summary>
    public virtual IEnumerator AnimateActionCompletionCO(Building b, Action onComplete)
    {
        if (b.feedback != null && b.feedback.HasSpecialActionAnim(Action))
        {
            yield return b.feedback.ExitSpecialActionCO();
        }
        onComplete?.Invoke();
    }

    /// <summary>
    /// The turns are over: what was reserved for the action is spent, what it gains stays in the
    /// pool, and the action's effect is applied.
    /// </summary>
    public virtual void CompletePerform(Building b)
    {
        building = b;
        CommitReserves(b);
        ApplyEffect(b);
    }

    protected virtual void ApplyEffect(Building b)
    {
        switch (Action)
        {
            case WorkAction.Repair:
                b.CureDamage(b.CurrentDamage);
                break;
            case WorkAction.Dismantle:
            case WorkAction.ClearRuins:
                b.ClearBuilding();
                break;
            case WorkAction.CureBSS:
                BuildingSpecialStateDefinition bss = b.ActionChoice.ged as BuildingSpecialStateDefinition;
                if (bss == null && b.SpecialStatesNumber > 0) bss = b.GetSpecialState(0).bssDef;
                if (bss != null) b.ClearSpecialState(bss);
                break;
            case WorkAction.Execution:
                for (int i = 0; i < b.targetCreatures.Count; i++) b.targetCreatures[i].MarkForKillingAtNight(true);
                break;
            case WorkAction.TrainProfession:
                JobDefinition job = b.ActionChoice.ged as JobDefinition;
                if (job == null) job = b.definition.jobDefinition;
                for (int i = 0; i < b.workerPips.Count; i++)
                {
                    Pipo pipo = b.workerPips[i] as Pipo;
                    if (pipo != null && job != null) pipo.SetJob(job);
                }
                break;
            default:
                for (int i = 0; i < b.targetCreatures.Count; i++) b.targetCreatures[i].SetFree();
                break;
        }
    }

    /// <summary>
    /// Undoes the action before its end: the resources paid come back, the gains booked go.
    /// </summary>
    public virtual void Rollback()
    {
        Building b = building;
        if (b == null) return;
        List<Resource> resources = Cost(true).Resources;
        if (IsGainAction)
        {
            // Gains went into the pool when the action was taken up; they are taken back out.
            b.UnreserveGaining(Action);
        }
        else if (resources.Count > 0)
        {
            b.RestoreResources(Action, resources);
        }
    }

    private void CommitReserves(Building b)
    {
        for (int i = b.SpendingResLists.Count - 1; i >= 0; i--)
        {
            Building.WorkResList list = b.SpendingResLists[i];
            if (list.WorkAction != Action) continue;
            for (int j = 0; j < list.Resources.Count; j++)
            {
                Resource r = list.Resources[j];
                Game.I.resourcesHandler.HandleCommitReserved(r.type, r.max);
            }
            b.SpendingResLists.RemoveAt(i);
        }
        b.GainingResLists.RemoveAll(x => x.WorkAction == Action);
    }

    public override string ToString()
    {
        return $"{Definition.name} on {(building != null ? building.name : "none")}";
    }
}
