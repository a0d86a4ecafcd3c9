using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placing a building: the player picks a definition, moves over the terrains (the building stands
/// there in Planning state while it can be placed) and confirms. A building is planned only on a
/// terrain it can be built on and when its cost can be paid (or planning without resources is
/// allowed). It also keeps how far each terrain is from the village, for the roads that reach the
/// buildings.
/// </summary>
public class BuildingPlacementHandler : MonoBehaviour
{
    /// <summary>Buildings that need pavement get it when they are built.</summary>
    public static bool PAVEMENT_MERGE_BUILD = true;

    /// <summary>
    /// Frames in which a click on a building is ignored, so the click that confirmed a placement
    /// does not also act on the building.
    /// </summary>
    public static int SkipFrameDuringInteractions = 0;

    [Tooltip("A building is reached by road when another building stands within this distance")]
    public int maxRoadDistance = 3;

    public MapTerrain hoveredTerrain;

    public BuildingDefinition CurrentDefinition { get; private set; }
    public Building CurrentBuilding { get; private set; }

    /// <summary>
    /// A placement started, ended or was cancelled.
    /// </summary>
    public System.Action onPlacingChanged;

    private bool choosingPosition;
    private bool confirming;
    private readonly Dictionary<MapTerrain, int> distancesFromVillage = new Dictionary<MapTerrain, int>();

    private void Update()
    {
        if (SkipFrameDuringInteractions > 0)
        {
            SkipFrameDuringInteractions--;
        }
        if (choosingPosition && Game.I.CanAct())
        {
            HandleKeys();
        }
    }

    /// <summary>
    /// Back cancels while the position is chosen (the map's GridInputFocusGroup moves over the
    /// terrains and places the building with accept).
    /// </summary>
    private void HandleKeys()
    {
        if (StaticInput.InputDown(GameInput.back))
        {
            CancelPlacement();
        }
    }

    private GridInputFocusGroup GridFocusGroup
    {
        get { return Game.I.WorldTransform.GetComponentInChildren<GridInputFocusGroup>(true); }
    }

    /// <summary>
    /// The player points at the terrain and confirms there (a click on a tile, or accept): the
    /// building is planned when it can stand there and be paid for, else the reason pops.
    /// </summary>
    public bool PlaceOn(MapTerrain terrain)
    {
        if (!choosingPosition || terrain == null) return false;
        Focus(terrain);
        if (CurrentBuilding == null)
        {
            CanPlaceOn(CurrentDefinition, terrain, true);
            return false;
        }
        return ConfirmPlacement();
    }

    public bool IsChoosingPosition()
    {
        return choosingPosition;
    }

    /// <summary>
    /// A placement is under way: choosing the position or confirming it.
    /// </summary>
    public bool IsCurrentlyBuilding()
    {
        return choosingPosition || confirming;
    }

    #region Placement

    public void StartPlacing(BuildingDefinition definition)
    {
        CancelPlacement();
        CurrentDefinition = definition;
        choosingPosition = definition != null;
        if (hoveredTerrain != null)
        {
            Focus(hoveredTerrain);
        }
        if (choosingPosition)
        {
            // The keys start from the hovered terrain, or from the middle of the map.
            Grid grid = Game.I.grid;
            StaticInput.ForceInGameStartFocusOn(GridFocusGroup, hoveredTerrain != null ? hoveredTerrain : Game.I.mapController.GetTerrain(grid.gridSizeX / 2, grid.gridSizeY / 2));
        }
        onPlacingChanged?.Invoke();
    }

    /// <summary>
    /// The terrain under the cursor (or the controller's focus). While choosing, the building is
    /// shown there in Planning state when it could be placed there.
    /// </summary>
    public void Focus(MapTerrain terrain)
    {
        hoveredTerrain = terrain;
        GridFocusGroup.Current = terrain;
        if (!choosingPosition) return;

        RemovePlanningBuilding();
        if (terrain != null && CanPlaceOn(CurrentDefinition, terrain, false))
        {
            Building building = Game.I.buildingsHandler.CreateBuilding(CurrentDefinition, terrain);
            CurrentBuilding = building;
            building.StartConstructionOn(terrain);
            building.SelectBestExchangeWhilePlanning();
            Game.I.buildingsHandler.HandleBuildingStatusChange(true, true, false);
        }
    }

    /// <summary>
    /// The definition can be planned on the terrain: known, the terrain takes it, and its cost can
    /// be paid.
    /// </summary>
    public bool CanPlaceOn(BuildingDefinition definition, MapTerrain terrain, bool pop)
    {
        if (definition == null || terrain == null) return false;
        if (!Game.I.researchHandler.HasKnowledgeOf(definition)) return false;
        // The building being planned here does not stand in its own way.
        Building standing = terrain.ActualBuilding;
        if ((!definition.IsTask() && standing != null && standing != CurrentBuilding)
            || (!TConfig.I.CheatBuildAnywhere && !terrain.IsDefBuildableOn(definition)))
        {
            if (pop) EH.I.Pop("cannot_build_here", definition.GetPrettyName(true), terrain.OwnName(true));
            return false;
        }
        if (!GConfig.I.canPlanWithoutResources && !TConfig.I.CheatNoBuildingCosts
            && !Game.I.resourcesHandler.CheckCanPayCost(definition.buildCost, pop))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Plans the building shown on the hovered terrain. With multiMode the player goes on placing
    /// the same definition.
    /// </summary>
    public bool ConfirmPlacement(bool instantMode = false, bool multiMode = false)
    {
        Building building = CurrentBuilding;
        if (!choosingPosition || building == null) return false;
        if (!CanPlaceOn(CurrentDefinition, building.terrain, true)) return false;

        confirming = true;
        CurrentBuilding = null;
        if (!multiMode)
        {
            choosingPosition = false;
            StaticInput.ForceInGameStopFocusOn(GridFocusGroup);
        }
        SkipFrameDuringInteractions = 1;
        building.ConfirmPlacementAction(instantMode, multiMode);
        confirming = false;
        Game.I.buildingsHandler.HandleBuildingStatusChange();
        onPlacingChanged?.Invoke();
        return true;
    }

    public void CancelPlacement()
    {
        bool wasPlacing = choosingPosition;
        RemovePlanningBuilding();
        choosingPosition = false;
        CurrentDefinition = null;
        if (wasPlacing)
        {
            StaticInput.ForceInGameStopFocusOn(GridFocusGroup);
            onPlacingChanged?.Invoke();
        }
    }

    private void RemovePlanningBuilding()
    {
        Building building = CurrentBuilding;
        CurrentBuilding = null;
        if (building != null && building.IsState(BuildingState.Planning))
        {
            building.terrain.ClearBuilding(false);
        }
    }

    #endregion

    #region Distances and roads

    /// <summary>
    /// Each terrain's grid distance to the nearest building that counts for reachability. With
    /// justComputeAdditive the known distances are only lowered, never raised.
    /// </summary>
    public void RecomputeDistances(bool clearCache = true, bool justComputeAdditive = false)
    {
        if (clearCache)
        {
            Game.I.grid.ClearDistanceCache();
        }
        if (!justComputeAdditive)
        {
            distancesFromVillage.Clear();
        }
        List<Building> buildings = Game.I.buildingsHandler.currentBuildings;
        List<MapTerrain> terrains = Game.I.mapController.GetAllInnerTerrains();
        for (int i = 0; i < terrains.Count; i++)
        {
            MapTerrain terrain = terrains[i];
            int best = int.MaxValue;
            for (int j = 0; j < buildings.Count; j++)
            {
                Building b = buildings[j];
                if (b == null || !b.CountsForReachability()) continue;
                best = Mathf.Min(best, Game.I.grid.Norm1Distance(terrain.cell, b.terrain.cell));
            }
            if (distancesFromVillage.TryGetValue(terrain, out int known) && known < best)
            {
                best = known;
            }
            distancesFromVillage[terrain] = best;
        }
    }

    public int DistanceFromVillage(MapTerrain terrain)
    {
        return distancesFromVillage.TryGetValue(terrain, out int d) ? d : int.MaxValue;
    }

    /// <summary>
    /// A building is reached by road when another building that counts for reachability (or the
    /// extra one given) stands within the road distance; the only building of the village is
    /// reached.
    /// </summary>
    public bool CanBeReachedWithRoad(Building building, Building additional)
    {
        if (building == null || building.terrain == null) return false;
        bool anyOther = false;
        List<Building> buildings = Game.I.buildingsHandler.currentBuildings;
        for (int i = 0; i <= buildings.Count; i++)
        {
            Building other = i < buildings.Count ? buildings[i] : additional;
            if (other == null || other == building || other.terrain == null) continue;
            if (other != additional && !other.CountsForReachability()) continue;
            anyOther = true;
            if (Game.I.grid.Norm1Distance(building.terrain.cell, other.terrain.cell) <= maxRoadDistance)
            {
                return true;
            }
        }
        return !anyOther;
    }

    #endregion
}
