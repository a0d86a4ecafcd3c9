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
    private int nToPick;

    public bool IsCreaturePicking { get; private set; }

    public void StartPickingPhase(WorkAction action, int param, int nWorkers, List<Pipo> pickablePips, Building building)
    {
        nToPick = nWorkers;
        pickable.Clear();
        if (pickablePips != null)
        {
            pickable.AddRange(pickablePips);
        }
        picked.Clear();
        IsCreaturePicking = nToPick > 0 && pickable.Count > 0;
        foreach (var pip in pickable)
        {
            pip.ShowIcon("pickable");
        }
    }

    public IEnumerator WaitForCreaturePickingCO()
    {
        while (IsCreaturePicking)
        {
            yield return null;
        }
    }
}
