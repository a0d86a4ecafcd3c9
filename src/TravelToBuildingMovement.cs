/*
 * Picks a random building from those matching bFilters and walks to it: over it when it is
 * walkable, inside it when it is enterable, otherwise next to it within tolerancePx. The filtered
 * list is built once per turn into perTurnCache, and ResetTurn forces a rebuild. PrepareTargets
 * builds the list and, unless only checking, picks targetBuilding, which MeasureWeightMultiplier
 * and IN_PlayCO then use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TravelToBuildingMovement : MovementBehaviour
{
    [Header("Custom Params")]
    public bool enterIt;
    public int tolerancePx;
    public bool aroundIt;
    public BuildingSelectionFilters bFilters;
    protected Building targetBuilding;
    /// <summary>
    /// This holds the filter results until ResetTurn clears computedPerTurnCache.
    /// </summary>
    private List<Building> perTurnCache = new List<Building>();


    bool computedPerTurnCache;

    private List<Building> buildingsCache = new List<Building>();



    public override void LoadDefaults()
    {
        canInterruptTalk = false;
        canInterruptMove = false;
        animChoice = AnimChoice.Walk;
        speedChoice = PipSpeedChoice.Walk;
    }

    public override void ResetTurn()
    {
        computedPerTurnCache = false;
        perTurnCache.Clear();
    }

    /// <summary>
    /// This always returns true. Whether the move is available is decided by
    /// Internal_IsSelectableFor from the cache size. A check-only call builds the cache without
    /// choosing a target.
    /// </summary>
    protected override bool PrepareTargets(Creature c, bool checkOnly)
    {
        if (!computedPerTurnCache)
        {
            computedPerTurnCache = true;
            perTurnCache = bFilters.GetFromAll(buildingsCache);
        }

        if (!checkOnly)
        {
            targetBuilding = RandomUtilities.ChooseOne(perTurnCache);
        }

        return true;
    }

    protected override bool Internal_IsSelectableFor(Creature c)
    {
        return (perTurnCache.Count > 0);
    }
    /// <summary>
    /// Scores the move by DistanceWeight between the target and the creature. It chooses a target
    /// from the cache if none exists yet, and returns 0 when the target or creature is still null.
    /// </summary>
    public override float MeasureWeightMultiplier(Creature creature)
    {
        if (targetBuilding == null && perTurnCache != null)
        { //prepare here in case the PrepareTarget is never called
            //to avoid nullpointer exception
            targetBuilding = RandomUtilities.ChooseOne(perTurnCache);
        }
        if (targetBuilding == null || creature == null)
        {
            if (Application.isEditor)
            {
                Debug.LogWarning($"Error in MeasureWeightMultiplier - creature is {creature} building is {targetBuilding}");
            }
            return 0;
        }
        return DistanceWeight(targetBuilding.transform.position, creature.transform.position);
    }

    protected override IEnumerator IN_PlayCO()
    {
        creature.ExitBuilding();

        // Walkable is tested before Enterable, so a building that is both is walked over rather
        // than entered.
        if (enterIt && targetBuilding.Walkable)
        {
            yield return In_GoWalkOverCO(targetBuilding);
        }
        else if (enterIt && targetBuilding.Enterable) // enter building first
        {
            yield return IN_GoInsideCO(targetBuilding);
            yield return In_WaitCO(1);
        }
        else
        {
            if (aroundIt)
            {
                // tolerancePx is converted to world units for the approach distance.
                yield return IN_GoTowardsBuilding(targetBuilding, ViewGrid.PixelToWorld(tolerancePx), aroundIt);
            }
            else
            {
                yield return IN_GoTowardsBuilding(targetBuilding, ViewGrid.PixelToWorld(tolerancePx), false);
            }
        }
    }
}
