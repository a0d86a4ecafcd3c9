using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One special state on a building (a component on the building's object). It lasts its
/// definition's turns (a negative duration lasts until cured), and every turn it may damage the
/// building and spread to, or move on to, a neighbouring building.
/// </summary>
public class BuildingSpecialStateLogic : MonoBehaviour
{
    public BuildingSpecialStateDefinition bssDef;

    private Building building;
    private int lastingTurns = -1;

    public int LastingTurns
    {
        get { return lastingTurns; }
        set { lastingTurns = value; }
    }

    public bool IsPermanent
    {
        get { return lastingTurns < 0; }
    }

    public bool IsBlockingProduction
    {
        get { return bssDef != null && bssDef.productionBlocked; }
    }

    public void Initialize(Building building, SpecialStateComponent component)
    {
        this.building = building;
        ResetDuration();
        building.RefreshSSEffects();
    }

    public void ResetDuration()
    {
        lastingTurns = bssDef.defaultTurnsDuration;
    }

    /// <summary>
    /// One turn of the state. Returns false when the state is over and must be cleared.
    /// </summary>
    public bool UpdateTurn()
    {
        if (building == null || bssDef == null) return false;

        if (bssDef.damagePerTurn > 0)
        {
            building.Damage(bssDef.damagePerTurn, DamageType.Generic);
            if (building == null || building.IsRuined) return false;
        }

        if (bssDef.expandsToNeighs)
        {
            Building neighbour = ChooseNeighbour();
            if (neighbour != null)
            {
                neighbour.AddSpecialState(bssDef);
            }
        }

        if (bssDef.movesToNeighs)
        {
            Building neighbour = ChooseNeighbour();
            if (neighbour != null && neighbour.AddSpecialState(bssDef))
            {
                return false;
            }
        }

        if (!IsPermanent)
        {
            lastingTurns--;
            if (lastingTurns <= 0) return false;
        }
        return true;
    }

    /// <summary>
    /// A random adjacent building that the state can affect and does not have yet.
    /// </summary>
    private Building ChooseNeighbour()
    {
        List<Building> candidates = new List<Building>();
        List<Building> all = Game.I.buildingsHandler.currentBuildings;
        for (int i = 0; i < all.Count; i++)
        {
            Building other = all[i];
            if (other == null || other == building || !other.Present) continue;
            if (other.HasSpecialState(bssDef) || !bssDef.CanAffect(other)) continue;
            if (Game.I.grid.Norm1Distance(building.terrain.cell, other.terrain.cell) == 1)
            {
                candidates.Add(other);
            }
        }
        if (candidates.Count == 0) return null;
        return candidates[Random.Range(0, candidates.Count)];
    }

    /// <summary>
    /// Removes the state from its building: the component goes and the building's effects and
    /// notifications are refreshed.
    /// </summary>
    public void Clear()
    {
        if (building != null)
        {
            building.RemoveSpecialStateNotification(this);
        }
        Destroy(this);
        if (building != null)
        {
            building.RefreshSSEffects();
            building.RefreshFeedback();
        }
    }
}
