/*
 * Keeps, for one building, the state its view shows: the worker count, the input and output
 * resource lists, warning keys and pop-up texts. Stage changes are forwarded to a
 * BuildingSpriteFeedback. SetBuilding must come first, because it parents this object to the
 * building and most other methods read building. Resources spent on the building, produced by it
 * or given back go through SpendResource, ProduceResource and RestoreInputResource, which also
 * change the pool, the statistics and creature spawns. Pop-ups and warnings pile up until
 * StartPhaseDayTime clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a building shows: its stage, its workers, its resource pop-ups and its warnings. Spending and giving
/// back a resource from the pool also go through here, as the pop-up that carries it would.
/// </summary>
public class BuildingFeedback : MonoBehaviour
{
    public BuildingSpriteFeedback buildingSpriteFeedback = new BuildingSpriteFeedback();
    /// <summary>
    /// When unset, this falls back to this object's transform, both in Awake and again in
    /// SetBuilding.
    /// </summary>
    public Transform resourcesSpawnPivotTR;

    public Building building;

    /// <summary>
    /// Mirrors building.NWorkers once a building is set; it counts on its own only when there is
    /// none.
    /// </summary>
    public int ShownWorkers { get; private set; }
    public List<Resource> ShownOutputs { get; } = new List<Resource>();
    public List<Resource> ShownInputs { get; } = new List<Resource>();
    /// <summary>
    /// Warning keys, each held once because AddWarning skips duplicates.
    /// </summary>
    public List<string> Warnings { get; } = new List<string>();
    /// <summary>
    /// Texts such as "-3" followed by the resource name, added for each spend, gain or restore.
    /// </summary>
    public List<string> PopUps { get; } = new List<string>();

    private void Awake()
    {
        if (resourcesSpawnPivotTR == null)
        {
            resourcesSpawnPivotTR = transform;
        }
    }

    public void SetBuilding(Building b)
    {
        building = b;
        // The feedback goes with its building: removing the building removes it too.
        transform.SetParent(b.transform, false);
        // SetParent with false keeps the old local position, so the world position is set here to
        // put the feedback on the building's origin.
        transform.position = b.transform.position;
        if (resourcesSpawnPivotTR == null)
        {
            resourcesSpawnPivotTR = transform;
        }
        RefreshProduction();
    }

    #region States

    public void EnterStatePlanning() { }
    public void ExitStatePlanning() { }
    /// <summary>
    /// Both the planned and the ruins states show stage 0.
    /// </summary>
    public void EnterStatePlanned() { buildingSpriteFeedback.SetStage(0); }
    public void ExitStatePlanned() { }
    public void EnterStateWip() { }
    public void ExitStateWip() { }
    public void EnterStateBuilt()
    {
        // Without a building, the sprite keeps whatever stage it had.
        if (building != null) buildingSpriteFeedback.SetStage(building.CurrentBuildingStage);
    }
    public void ExitStateBuilt() { }
    public void EnterStateDismantling() { }
    public void EnterStateRuins() { buildingSpriteFeedback.SetStage(0); HideOutResourcePopUps(); }
    public void ExitStateRuins() { }

    public IEnumerator EnterPlannedCO(bool multiMode, BuildingDefinition definition)
    {
        EnterStatePlanned();
        // Multi mode passes a period of 0 instead of wipStagePeriod.
        yield return buildingSpriteFeedback.AnimateToTargetBuildingStageCO(multiMode ? 0f : FlowConfig.I.wipStagePeriod);
    }

    public IEnumerator EnterWipCO(BuildingDefinition definition)
    {
        EnterStateWip();
        yield return buildingSpriteFeedback.AnimateToTargetBuildingStageCO(FlowConfig.I.wipStagePeriod);
    }

    public void SetBuildingStage(int stage)
    {
        buildingSpriteFeedback.SetStage(stage);
    }

    public IEnumerator AnimateToTargetBuildingStageCO(float period, int targetStage = -1)
    {
        yield return buildingSpriteFeedback.AnimateToTargetBuildingStageCO(period, targetStage);
    }

    public bool HasSpecialActionAnim(WorkAction action)
    {
        // Every parametric action counts as having a special animation; the building itself is not
        // consulted.
        return action.IsParametricAction();
    }

    public IEnumerator EnterSpecialActionCO(WorkAction action)
    {
        yield return buildingSpriteFeedback.AnimateToTargetBuildingStageCO(FlowConfig.I.wipStagePeriod);
    }

    public IEnumerator ExitSpecialActionCO()
    {
        yield return buildingSpriteFeedback.AnimateToTargetBuildingStageCO(FlowConfig.I.wipStagePeriod);
    }

    public void ClearStructure()
    {
    }

    public void RemoveBuilding() { HideOutResourcePopUps(); }
    public void DisablePresence() { }
    public void Hide() { }
    public void ForceHideGUI() { }
    public void RefreshPostLoad() { RefreshProduction(); }
    public void UnsetForcedData() { }
    public void Enter() { }
    public void Exit() { }
    public void DamageHit() { buildingSpriteFeedback.Tremble(0.3f, 0.1f, 1f, 0f); }
    public void Explosion() { }
    /// <summary>
    /// At the start of the day phase, the pop-ups and warnings gathered so far are dropped.
    /// </summary>
    public void StartPhaseDayTime() { PopUps.Clear(); Warnings.Clear(); }

    #endregion

    #region Workers

    public void AddOneWorker_SendFloat()
    {
        // With a building, the count is read from it, so repeated calls do not drift; without one
        // it counts up by one.
        ShownWorkers = building != null ? building.NWorkers : ShownWorkers + 1;
    }

    public void RemoveOneWorker_SendFloat()
    {
        // Without a building, the count stops at 0.
        ShownWorkers = building != null ? building.NWorkers : Mathf.Max(0, ShownWorkers - 1);
    }

    public void Feedback_RemoveOneWorker()
    {
        RemoveOneWorker_SendFloat();
        // Every removal adds the no_worker warning, but the key is held only once until the lists
        // are cleared.
        AddWarning("no_worker");
    }

    public void UpdateActivationFeedback()
    {
        if (building == null) return;
        ShownWorkers = building.NWorkers;
        RefreshProduction();
    }

    #endregion

    #region Production

    public void RegenerateMax()
    {
        RefreshOutResourcePopUps();
        RefreshInResourcePopUps();
    }

    public void RefreshProduction()
    {
    }

    public void UpdateProductionOutput()
    {
        RefreshOutResourcePopUps();
    }

    public void RefreshDynamicProductionPopUp()
    {
        RefreshOutResourcePopUps();
        RefreshInResourcePopUps();
    }

    public void RefreshOutResourcePopUps()
    {
        // The list is cleared first, so a building without outputs shows none rather than the
        // previous list.
        ShownOutputs.Clear();
        if (building == null || building.outputResources == null) return;
        // The list holds the same Resource objects, so a replaced or resized array shows only
        // after another refresh.
        ShownOutputs.AddRange(building.outputResources);
    }

    public void RefreshInResourcePopUps()
    {
        ShownInputs.Clear();
        if (building == null || building.inputResources == null) return;
        ShownInputs.AddRange(building.inputResources);
    }

    public void HideOutResourcePopUps()
    {
    }

    public void InResourcePopUps_PopKeepOnABit()
    {
    }

    public void AnimateProductionStage()
    {
        RefreshProduction();
        // A dwelling reserves nothing in the pool: what it produces comes out as its stage
        // advances.
        if (building.definition.IsDwelling() && building.CanAdvanceProduction())
        {
            // Each output is passed with its index. ProduceResource adds its pop-up and statistics
            // and, for creatures, spawns them.
            for (int i = 0; i < building.outputResources.Length; i++)
            {
                ProduceResource(building.outputResources[i], i);
            }
        }
    }

    public void ShowProduction(bool show, bool afterWork)
    {
    }

    public void HoldCurrentProduction() { }
    public void ReleaseCurrentProduction() { }

    #endregion

    #region Resources to and from the pool

    /// <summary>
    /// A resource leaves the pool for this building: a reserved amount is committed when
    /// resources are spent on commit, otherwise it is taken out now.
    /// </summary>
    public void SpendResource(int index, Resource res, bool reserveToo = false)
    {
        // Null resources, creatures and informational resources are never taken from the pool
        // here.
        if (res == null || res.type == null || res.IsCreature() || res.type.IsInformational) return;
        // After SetToMaximum, max is the amount removed, counted and shown; for example, max 3
        // removes 3 and adds "-3" with the name.
        res.SetToMaximum();
        // spendOnCommit chooses between settling an amount reserved earlier and removing the
        // amount outright.
        if (GConfig.I.spendOnCommit)
        {
            Game.I.resourcesHandler.HandleCommitReserved(res.type, res.max);
        }
        else
        {
            Game.I.resourcesHandler.Remove(res.type, res.max);
        }
        // The spend is counted in the statistics on either path.
        Game.I.statisticsHandler.Increment(StatisticType.N_RESOURCES_SPENT, res.type.UNIQUE_ENTITY_ID, res.max);
        PopUps.Add($"-{res.max} {res.name}");
    }

    /// <summary>
    /// A production gain: its amount went into the pool when the production was reserved, so only
    /// its pop-up is shown here.
    /// </summary>
    public void ProduceResource(Resource res, int index)
    {
        if (res == null || res.type == null) return;
        // The gain is counted even for creatures, which join the pool only as each child is
        // spawned.
        Game.I.statisticsHandler.Increment(StatisticType.N_RESOURCES_PRODUCED, res.type.UNIQUE_ENTITY_ID, res.max);
        PopUps.Add($"+{res.max} {res.name}");
        // A creature produced is born: the pool counts it once it lives.
        if (res.IsCreature())
        {
            // One child is spawned per unit, so max 2 spawns two children at this building; this
            // needs building to be set.
            for (int i = 0; i < res.max; i++)
            {
                Game.I.creaturesHandler.SpawnChildAt(res.GetRelatedCreatureDefinition(), building);
            }
        }
    }

    /// <summary>
    /// An input spent for a production that did not happen comes back to the pool.
    /// </summary>
    public void RestoreInputResource(int index, Resource res)
    {
        if (res == null || res.type == null || res.IsCreature() || res.type.IsInformational) return;
        res.SetToMaximum();
        // Restore receives the whole Resource after SetToMaximum, the same way a spend is
        // prepared.
        Game.I.resourcesHandler.Restore(res);
        PopUps.Add($"+{res.max} {res.name}");
    }

    #endregion

    #region Warnings

    public void CheckShowWarningSigns(bool force, bool pulse)
    {
        // This only adds warnings. A condition that has cleared stays shown until
        // StartPhaseDayTime.
        if (building == null) return;
        if (building.TemporaryStateIcon != null)
        {
            AddWarning("state_icon");
        }
        if (building._weAutoRemovedWorker)
        {
            AddWarning("auto_removed_worker");
        }
    }

    public void Warn_AllPipsBlocked() { AddWarning("all_pips_blocked"); }
    public void Warn_BlockProduction() { AddWarning("production_blocked"); }
    public void Warn_MissingGrowth() { AddWarning("missing_growth"); }
    public void Warn_MissingOutputResources() { AddWarning("missing_output_resources"); }

    private void AddWarning(string key)
    {
        // A key already present is not added again, so repeated warnings show once.
        if (!Warnings.Contains(key))
        {
            Warnings.Add(key);
        }
    }

    #endregion
}
