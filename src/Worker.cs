using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A creature that can work at a building (villagers and the elder): the building it works at,
/// the action it does there and its parameter, and the resources it carries while working. A
/// building takes it (SetWorkingBuilding), sends it there (Do_TravelToPoint_ForWork) and, once
/// there, it works through WorkAtBuildingMovement until the building frees it.
/// </summary>
public class Worker : Creature
{
    public WorkAction workAction = WorkAction.NONE;

    private Building workingBuilding;

    public Building WorkingBuilding
    {
        get { return workingBuilding; }
    }

    public bool HasWorkingBuilding()
    {
        return workingBuilding != null;
    }

    public bool HasWorkAction(WorkAction action)
    {
        return workingBuilding != null && workAction == action;
    }

    /// <summary>
    /// The building the worker last worked at (set when it is taken off it).
    /// </summary>
    public BuildingDefinition LastJob
    {
        get { return lastJob; }
        set
        {
            lastJob = value;
            saveData.lastJobDefID = value != null ? value.ID : 0;
        }
    }

    private BuildingDefinition lastJob;

    #region Work

    public void SetWorkingBuilding(Building building, WorkAction action, int param)
    {
        workingBuilding = building;
        workAction = action;
        SetOccupied(action);
        ShowIcon("work");
    }

    /// <summary>
    /// Unlinks the worker from its building (the building removes it from its own list).
    /// keepTools keeps what it carries.
    /// </summary>
    public void InternalRemoveWorkingBuilding(bool keepTools)
    {
        if (workingBuilding != null)
        {
            LastJob = workingBuilding.definition;
        }
        workingBuilding = null;
        workAction = WorkAction.NONE;
        if (!keepTools)
        {
            ClearTransportedResources();
        }
        HideIcon("work");
    }

    /// <summary>
    /// Takes the worker off whatever it does: its building lets it go and it is free again.
    /// </summary>
    public void CleanRemoveFromCurrentAction(bool moveFree)
    {
        Building b = workingBuilding;
        if (b != null && b.workerPips.Contains(this))
        {
            b.FreeLastPipFromWorking(false, this);
        }
        else
        {
            InternalRemoveWorkingBuilding(false);
            SetFree();
        }
        if (moveFree && IsAlive && !AreMovementsBlocked())
        {
            PerformNewFreeCourse();
        }
    }

    /// <summary>
    /// It can be given work: alive, grown up, and in no special state that forbids work.
    /// </summary>
    public virtual bool IsWorkable()
    {
        if (!IsAlive)
        {
            return false;
        }
        for (int i = 0; i < specialStates.Count; i++)
        {
            if (specialStates[i].cssDef.cannotWork)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// It can be given work now (free, workable, not held by an event); the action is not looked at.
    /// </summary>
    public bool IsWorkableAndFree(WorkAction action)
    {
        return IsWorkable() && Free && !IsMarkedForKillingAtNight && !IsEventControlled;
    }

    /// <summary>
    /// Out of its mind (a special state named so): its building cannot be changed.
    /// </summary>
    public bool Insane
    {
        get { return HasSpecialStateNamed("insane"); }
    }

    /// <summary>
    /// Will not take orders (a special state named so): clicks on its building do nothing.
    /// </summary>
    public bool Unruly
    {
        get { return HasSpecialStateNamed("unruly"); }
    }

    protected bool HasSpecialStateNamed(string part)
    {
        for (int i = 0; i < specialStates.Count; i++)
        {
            CreatureSpecialStateDefinition css = specialStates[i].cssDef;
            if (css != null && css.name.ToLowerInvariant().Contains(part))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A worker on a building's action stays on it: the building's spending phase clears the
    /// action once the day's work is done (Building.StartPhaseAutomaticSpending).
    /// </summary>
    protected override void OnCannotWorkAnymore()
    {
        if (workingBuilding != null && !workingBuilding.ActionChoice.HasParametricAction())
        {
            CleanRemoveFromCurrentAction(false);
        }
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        if (workingBuilding != null)
        {
            CleanRemoveFromCurrentAction(false);
        }
        ClearTransportedResources();
    }

    #endregion

    #region Going to work

    /// <summary>
    /// Sends the worker to its place at the building; there it starts working.
    /// </summary>
    public void Do_TravelToPoint_ForWork(Vector3 worldPos, Building building)
    {
        List<MovementBehaviour> newCourse = new List<MovementBehaviour>();
        TravelToPointForWorkMovement travel = AddNewMovementToCourse<TravelToPointForWorkMovement>(newCourse, 0);
        travel.building = building;
        travel.pos = worldPos;
        travel.ignoreWalkability = true;
        PerformCourse(newCourse);
    }

    /// <summary>
    /// Adds the work at its building to the course; returns that step (null without a building).
    /// </summary>
    public WorkAtBuildingMovement AppendWorkMove(List<MovementBehaviour> courseToFill)
    {
        if (workingBuilding == null || !IsAlive)
        {
            return null;
        }
        return AddNewMovementToCourse<WorkAtBuildingMovement>(courseToFill, 0);
    }

    /// <summary>
    /// Counts as on its way until it reaches its place (its building waits for it).
    /// </summary>
    public void ForceReachingTarget()
    {
        SetReachingTarget(true);
    }

    #endregion


    public override void ReadSaveData(List<MapTerrain> terrains)
    {
        base.ReadSaveData(terrains);
        LastJob = saveData.lastJobDefID != 0 ? Game.I.buildingsHandler.GetDefinitionByID(saveData.lastJobDefID) : null;
    }

    protected override MovementBehaviour CreateFreeMovement()
    {
        // A worker at its building goes on working there.
        if (workingBuilding != null && IsAlive && workingBuilding.IsAnimatingWork)
        {
            WorkAtBuildingMovement work = AppendWorkMove(null);
            if (work != null)
            {
                return work;
            }
        }
        return base.CreateFreeMovement();
    }
}
