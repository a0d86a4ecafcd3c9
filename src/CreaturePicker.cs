using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the player pick, among the villagers offered, the ones that go to work at a building
/// (instead of the closest free ones). While picking, labels stay shown so that villagers can be
/// clicked; each pick sends the villager to the building, and picking ends when enough were picked
/// or it is cancelled.
/// </summary>
public class CreaturePicker : MonoSingleton<CreaturePicker>
{
    /// <summary>
    /// Picking happens on the first selection of an action.
    /// </summary>
    public static bool PICK_FIRST_SELECT_ACTION = false;

    /// <summary>
    /// The pick button is held (the input sets it).
    /// </summary>
    public static bool PICK_BUTTON_HELD = false;

    /// <summary>
    /// Busy villagers may be picked too.
    /// </summary>
    public static bool PICK_ALSO_BUSY = false;

    private readonly List<Pipo> pickable = new List<Pipo>();
    private readonly List<Pipo> picked = new List<Pipo>();
    private Building building;
    private WorkAction action;
    private int param;
    private int nToPick;

    public bool IsCreaturePicking { get; private set; }

    public List<Pipo> Pickable
    {
        get { return pickable; }
    }

    public List<Pipo> Picked
    {
        get { return picked; }
    }

    public void StartPickingPhase(WorkAction action, int param, int nWorkers, List<Pipo> pickablePips, Building building)
    {
        this.action = action;
        this.param = param;
        this.building = building;
        nToPick = nWorkers;
        pickable.Clear();
        if (pickablePips != null)
        {
            pickable.AddRange(pickablePips);
        }
        picked.Clear();
        IsCreaturePicking = nToPick > 0 && pickable.Count > 0;
        foreach (Pipo pip in pickable)
        {
            pip.ShowIcon("pickable");
        }
    }

    /// <summary>
    /// The player picks a villager: it goes to work at the building.
    /// </summary>
    public bool PickCreature(Pipo pip)
    {
        if (!IsCreaturePicking || pip == null || !pickable.Contains(pip) || picked.Contains(pip))
        {
            return false;
        }
        if (!pip.Free && pip.WorkingBuilding != null && pip.WorkingBuilding != building)
        {
            pip.CleanRemoveFromCurrentAction(false);
        }
        picked.Add(pip);
        pip.HideIcon("pickable");
        building.DirectAddWorkerAndActivate(new ActionAssignment(action, param), pip, true);
        if (picked.Count >= nToPick)
        {
            EndPicking();
        }
        return true;
    }

    /// <summary>
    /// Picking ends; the workers still missing are the closest free ones.
    /// </summary>
    public void EndPicking()
    {
        if (!IsCreaturePicking)
        {
            return;
        }
        IsCreaturePicking = false;
        foreach (Pipo pip in pickable)
        {
            if (pip != null)
            {
                pip.HideIcon("pickable");
            }
        }
        if (building != null)
        {
            for (int i = picked.Count; i < nToPick; i++)
            {
                if (!building.TakeWorker(new ActionAssignment(action, param)))
                {
                    break;
                }
            }
        }
        pickable.Clear();
    }

    public IEnumerator WaitForCreaturePickingCO()
    {
        while (IsCreaturePicking)
        {
            yield return null;
        }
    }
}
