using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the village's buildings: creates them on a terrain, keeps the list, finds them, removes
/// them, and recomputes what depends on all of them together (trait modifiers, outputs, special
/// state constraints) when one changes. The turn phases themselves run building by building from
/// PassTurnController (StartPhaseAutomaticSpending, StartPhasePreDay, StartPhaseMorning,
/// HandleNewDay). It also holds the shared action logics and saves the buildings.
/// </summary>
public class BuildingsHandler : MonoBehaviour, IClearable, ISaveable
{
    /// <summary>
    /// What is saved: each building's save data.
    /// </summary>
    [Serializable]
    public class HandlerSaveData : ISaveData
    {
        public List<BuildingSaveData> buildings = new List<BuildingSaveData>();
    }

    public List<Building> currentBuildings = new List<Building>();

    public Dictionary<WorkAction, ActionLogic> ActionLogicsDict = new Dictionary<WorkAction, ActionLogic>();

    public Action<BuildingDefinition> onBuildingBuilt;

    /// <summary>Optional prefab of the info panel that follows each building.</summary>
    public GameObject buildingInfoUIPrefab;

    private HandlerSaveData saveData = new HandlerSaveData();
    private List<BuildingDefinition> allDefinitions;
    private readonly List<Building> allBuildingsCache = new List<Building>();
    private readonly List<Building> activableCache = new List<Building>();
    private readonly Dictionary<ResourceType, int> reservedFood = new Dictionary<ResourceType, int>();
    private bool handlingStatusChange;

    public bool EnableRefreshing { get; set; } = true;

    private bool subscribed;

    private void Awake()
    {
        InitialiseActionLogics();
    }

    private void OnEnable()
    {
        if (subscribed || Game.I == null) return;
        Game.I.onStartPhaseMorning += AdvanceActionsCompletion;
        subscribed = true;
    }

    private void OnDestroy()
    {
        if (subscribed && Game.I != null)
        {
            Game.I.onStartPhaseMorning -= AdvanceActionsCompletion;
        }
        subscribed = false;
    }

    /// <summary>
    /// Morning: every action that counts its own turns (repair, cures, tasks, training...) and is
    /// being worked on, or needed its workers only to start, moves on by a turn; an action at its
    /// last turn completes. The buildings' own morning (construction and production) runs from
    /// PassTurnController.
    /// </summary>
    public void AdvanceActionsCompletion()
    {
        List<Building> buildings = new List<Building>(currentBuildings);
        for (int i = 0; i < buildings.Count; i++)
        {
            Building b = buildings[i];
            if (b == null || !b.ActionChoice.HasParametricAction()) continue;
            ActionLogic logic = b.CurrentActionLogic;
            bool worked = b.HasWorkers() || (logic != null && (logic.Definition.NeededWorkersOnlyToStart || logic.Definition.NeededWorkers == 0));
            if (worked)
            {
                b.StartCoroutine(b.TryAdvanceActionCompletion(1));
            }
        }
    }

    private void InitialiseActionLogics()
    {
        ActionLogicsDict.Clear();
        foreach (var def in ActionDefinition.All)
        {
            ActionLogic logic;
            switch (def.action)
            {
                case WorkAction.Task:
                    logic = new BuildingTask(def);
                    break;
                case WorkAction.CureCSS:
                    logic = new Action_CureCSS(def);
                    break;
                default:
                    logic = new ActionLogic(def);
                    break;
            }
            ActionLogicsDict[def.action] = logic;
        }
    }

    public void InitialiseNewGameStart()
    {
        Clear();
        SpawnStartingBuildings();
    }

    /// <summary>
    /// The village a new story starts with, as the settings ask: its first dwellings
    /// (autoSpawnInitialDwelling, nStartDwellings) and wood producers (autoSpawnInitialWood,
    /// nStartWood), already built.
    /// </summary>
    private void SpawnStartingBuildings()
    {
        if (GConfig.I.autoSpawnInitialDwelling)
        {
            SpawnStartingBuildings(d => d.IsPipDwelling(), GConfig.I.nStartDwellings);
        }
        if (GConfig.I.autoSpawnInitialWood)
        {
            ResourceType wood = Game.I.resourcesHandler.GetResourceTypeByName("Wood");
            SpawnStartingBuildings(d => !d.IsDwelling() && !d.IsTask() && d.GetOutputsFromAllExchanges().Any(r => r.type == wood), GConfig.I.nStartWood);
        }
    }

    /// <summary>
    /// n buildings of the first known definition that fits, each built on the free tile nearest
    /// the middle of the map where it can stand and produce and a road reaches it from the
    /// buildings already there; tiles next to the terrain its workers work on come first.
    /// </summary>
    private void SpawnStartingBuildings(Func<BuildingDefinition, bool> fits, int n)
    {
        BuildingDefinition def = GetAllDefinitions_NoAlloc().FirstOrDefault(d => fits(d) && Game.I.researchHandler.HasKnowledgeOf(d));
        if (def == null)
        {
            return;
        }
        List<MapTerrain> terrains = Game.I.mapController.GetAllInnerTerrains();
        Vector3 middle = Vector3.zero;
        for (int i = 0; i < terrains.Count; i++)
        {
            middle += terrains[i].transform.position / terrains.Count;
        }
        terrains = terrains.OrderBy(t => Vector2.Distance(t.transform.position, middle)).ToList();
        for (int pass = 0; pass < 2 && n > 0; pass++)
        {
            for (int i = 0; i < terrains.Count && n > 0; i++)
            {
                MapTerrain terrain = terrains[i];
                if (terrain.ActualBuilding != null || !terrain.IsDefBuildableOn(def) || (pass == 0 && !HasTerrainToWorkOn(def, terrain)))
                {
                    continue;
                }
                Building building = CreateBuilding(def, terrain);
                building.StartConstructionOn(terrain);
                if (!building.CanBuildOnCurrentTerrain() || !Game.I.BuildingPlacementHandler.CanBeReachedWithRoad(building, null))
                {
                    terrain.ClearBuilding(false);
                    continue;
                }
                building.InstantConstruction();
                n--;
            }
        }
    }

    /// <summary>
    /// A building whose workers work on a neighbouring terrain (worksOnTerrain,
    /// worksOnTerrainWithTrait) has one such neighbour there.
    /// </summary>
    private static bool HasTerrainToWorkOn(BuildingDefinition def, MapTerrain terrain)
    {
        if (def.worksOnTerrain == null && def.worksOnTerrainWithTrait == null)
        {
            return true;
        }
        ParameterizedTrait affinity = def.AllTraits.r.Find(t => t.trait is AffinityTerrain_BuildingTrait);
        if (affinity == null)
        {
            return false;
        }
        return Game.I.mapController.GetNeighboursForTraits(terrain, ((AffinityTerrain_BuildingTrait)affinity.trait).conditionGridType)
            .Any(t => def.worksOnTerrain != null ? t.HasDefinition(def.worksOnTerrain) : t.HasTrait(def.worksOnTerrainWithTrait));
    }

    #region Definitions

    public List<BuildingDefinition> GetAllDefinitions_NoAlloc()
    {
        if (allDefinitions == null)
        {
            allDefinitions = new List<BuildingDefinition>(DefinitionsHelper.GetAllDefinitions<BuildingDefinition>());
        }
        return allDefinitions;
    }

    /// <summary>
    /// After the building data was read again, the definitions are looked up anew.
    /// </summary>
    public void ClearPostReRead()
    {
        allDefinitions = null;
    }

    public List<BuildingDefinition> GetAllUnlockedDefinitions()
    {
        return GetAllDefinitions_NoAlloc().Where(x => x.IsUnlocked()).ToList();
    }

    public BuildingDefinition GetDefinitionByName(string defName)
    {
        return GetAllDefinitions_NoAlloc().FirstOrDefault(x => x.name == defName);
    }

    public BuildingDefinition GetDefinitionByUEID(string ueid)
    {
        return GetAllDefinitions_NoAlloc().FirstOrDefault(x => x.UNIQUE_ENTITY_ID == ueid);
    }

    public BuildingDefinition GetDefinitionByID(int id)
    {
        return GetAllDefinitions_NoAlloc().FirstOrDefault(x => x.ID == id);
    }

    #endregion

    #region Creating and holding buildings

    /// <summary>
    /// Creates the building of a definition on a terrain, not yet planned: it goes into Planning
    /// with StartConstructionOn (BuildingPlacementHandler does this when the player places it).
    /// </summary>
    public Building CreateBuilding(BuildingDefinition def, MapTerrain terrain)
    {
        GameObject go = new GameObject("B_" + def.name);
        go.transform.SetParent(terrain.transform, false);
        go.transform.position = terrain.transform.position;
        Building building = def.IsDwelling() ? go.AddComponent<BuildingDwelling>() : go.AddComponent<Building>();
        building.SetTerrain(terrain);
        building.SetDefinition(def);
        terrain.SetBuilding(building);
        // The player acts on the building by clicking it (Building.ActOn: a built one gets its
        // workers and is activated, or they are taken off again); the side click opens its actions;
        // hovering it shows its name and description.
        ActionButton button = go.AddComponent<ActionButton>();
        button.action = building.ActOn;
        button.sideAction = () => Game.I.buildingActionMenu.ShowFor(building);
        button.ConnectToAgepedia(def, InfoType.Name);
        return building;
    }

    public void AddBuilding(Building building)
    {
        if (!currentBuildings.Contains(building))
        {
            currentBuildings.Add(building);
        }
    }

    public void RemoveBuilding(Building building)
    {
        currentBuildings.Remove(building);
    }

    /// <summary>
    /// The buildings placed in the village, the one being placed excluded. The list is shared.
    /// </summary>
    public List<Building> AllBuildings()
    {
        allBuildingsCache.Clear();
        for (int i = 0; i < currentBuildings.Count; i++)
        {
            Building b = currentBuildings[i];
            if (b != null && !b.IsState(BuildingState.Planning))
            {
                allBuildingsCache.Add(b);
            }
        }
        return allBuildingsCache;
    }

    /// <summary>
    /// Built buildings that are not tasks: the ones that can be activated. The list is shared.
    /// </summary>
    public List<Building> ActivableBuildings()
    {
        activableCache.Clear();
        for (int i = 0; i < currentBuildings.Count; i++)
        {
            Building b = currentBuildings[i];
            if (b != null && b.IsBuilt && !b.IsRuined && !b.definition.IsTask())
            {
                activableCache.Add(b);
            }
        }
        return activableCache;
    }

    public int NExistingBuildings
    {
        get { return currentBuildings.Count(b => b != null && b.Present); }
    }

    public Building GetClosestBuilding(Vector3 position, List<Building> among)
    {
        Building closest = null;
        float best = float.MaxValue;
        if (among == null) return null;
        for (int i = 0; i < among.Count; i++)
        {
            Building b = among[i];
            if (b == null) continue;
            float d = Vector2.Distance(position, b.transform.position);
            if (d < best)
            {
                best = d;
                closest = b;
            }
        }
        return closest;
    }

    public List<BuildingDwelling> GetPipDwellings(bool onlyBuilt = true)
    {
        List<BuildingDwelling> list = new List<BuildingDwelling>();
        for (int i = 0; i < currentBuildings.Count; i++)
        {
            BuildingDwelling d = currentBuildings[i] as BuildingDwelling;
            if (d != null && d.definition.IsPipDwelling() && (!onlyBuilt || d.IsBuilt))
            {
                list.Add(d);
            }
        }
        return list;
    }

    /// <summary>
    /// A random dwelling of the villagers, or null when there is none.
    /// </summary>
    public Building GetRandomPipDwelling(bool onlyBuilt = true)
    {
        List<BuildingDwelling> list = GetPipDwellings(onlyBuilt);
        if (list.Count == 0) return null;
        return RandomUtilities.ChooseOne(list, true);
    }

    /// <summary>
    /// Built dwellings of animals, optionally only those with room for one more.
    /// </summary>
    public List<BuildingDwelling> GetAnimalDwellings(bool withSpace)
    {
        List<BuildingDwelling> list = new List<BuildingDwelling>();
        for (int i = 0; i < currentBuildings.Count; i++)
        {
            BuildingDwelling d = currentBuildings[i] as BuildingDwelling;
            if (d != null && d.IsBuilt && !d.definition.IsPipDwelling() && (!withSpace || d.HasSpaceForDwellers))
            {
                list.Add(d);
            }
        }
        return list;
    }

    /// <summary>
    /// Present buildings that produce the resource type with one of their exchanges.
    /// </summary>
    public List<Building> BuildingsThatCanProduce(ResourceType resType)
    {
        List<Building> list = new List<Building>();
        for (int i = 0; i < currentBuildings.Count; i++)
        {
            Building b = currentBuildings[i];
            if (b == null || !b.Present) continue;
            List<Resource> outputs = b.definition.GetOutputsFromAllExchanges();
            for (int j = 0; j < outputs.Count; j++)
            {
                if (outputs[j].type == resType)
                {
                    list.Add(b);
                    break;
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Each building's feedback object (what the building shows).
    /// </summary>
    public BuildingFeedback GetBuildingFeedbackForTerrain(MapTerrain terrain)
    {
        GameObject go = new GameObject("BuildingFeedback");
        go.transform.SetParent(terrain.transform, false);
        return go.AddComponent<BuildingFeedback>();
    }

    public GameElementInfoUI GetBuildingInfoUIForTerrain(MapTerrain terrain)
    {
        // The labels sit on the main canvas, as the other views.
        Transform parent = Game.I.guiMain != null ? Game.I.guiMain.transform : null;
        GameObject go = buildingInfoUIPrefab != null ? Instantiate(buildingInfoUIPrefab, parent) : new GameObject("BuildingInfoUI");
        GameElementInfoUI infoUI = go.GetComponent<GameElementInfoUI>();
        if (infoUI == null)
        {
            infoUI = go.AddComponent<GameElementInfoUI>();
        }
        return infoUI;
    }

    #endregion

    #region Changes

    /// <summary>
    /// Something changed in the village's buildings: the trait modifiers are applied again from
    /// scratch, the outputs follow, and the special states that depend on the village (abandoned,
    /// unreachable, off season) are checked again.
    /// </summary>
    public void HandleBuildingStatusChange(bool recomputeModifiers = true, bool refreshOutputs = true, bool checkConstraints = true)
    {
        if (!EnableRefreshing || handlingStatusChange) return;
        handlingStatusChange = true;
        try
        {
            List<Building> buildings = new List<Building>(currentBuildings);
            if (recomputeModifiers)
            {
                for (int i = 0; i < buildings.Count; i++) buildings[i].ResetModifiers();
                for (int i = 0; i < buildings.Count; i++) buildings[i].ApplyTraitModifiers();
            }
            for (int i = 0; i < buildings.Count; i++) buildings[i].ClearModificationCaches();
            if (recomputeModifiers || refreshOutputs)
            {
                for (int i = 0; i < buildings.Count; i++) buildings[i].UpdateOutputResources();
            }
            if (checkConstraints && !Game.I.IsCurrentlyLoading)
            {
                for (int i = 0; i < buildings.Count; i++)
                {
                    if (buildings[i] != null && currentBuildings.Contains(buildings[i]))
                    {
                        buildings[i].CheckSSConstraints();
                    }
                }
            }
            // The player's choices may change what is left to eat tonight.
            if (Game.I.CanAct())
            {
                ReserveFood();
            }
        }
        finally
        {
            handlingStatusChange = false;
        }
    }

    public void HandleBuiltBuilding(Building building)
    {
        building.definition.SetEncountered();
        onBuildingBuilt?.Invoke(building.definition);
    }

    public void HandleBuildingChangedState(Building building, BuildingState state)
    {
        building.NeedsRefresh = true;
        if (state == BuildingState.Ruins || state == BuildingState.Built)
        {
            CheckForHomelessCreaturesFindingHomes();
        }
    }

    public void RefreshAllBuildingsOutputs()
    {
        if (!EnableRefreshing) return;
        List<Building> buildings = new List<Building>(currentBuildings);
        for (int i = 0; i < buildings.Count; i++)
        {
            buildings[i].UpdateOutputResources();
        }
    }

    public void SetAnExchangeWasSeen()
    {
    }

    public void SetASpecialStateWasSeen()
    {
    }

    /// <summary>
    /// Villagers without a home move into a built dwelling that has room and is not blocked;
    /// dwellers of a blocked dwelling leave it.
    /// </summary>
    public void CheckForHomelessCreaturesFindingHomes()
    {
        List<BuildingDwelling> dwellings = GetPipDwellings(true);
        for (int i = 0; i < dwellings.Count; i++)
        {
            if (dwellings[i].DwellingBlocked)
            {
                dwellings[i].RemoveAllFromHome();
            }
        }
        List<Pipo> pips = Game.I.pipsHandler.GetAllPips();
        for (int i = 0; i < pips.Count; i++)
        {
            Pipo pip = pips[i];
            if (pip.homeBuilding != null) continue;
            BuildingDwelling home = dwellings.FirstOrDefault(d => !d.DwellingBlocked && d.HasSpaceForDwellers);
            if (home == null) break;
            home.AddToHome(pip);
        }
    }

    #endregion

    #region Food reserved for the next turn

    public int FoodCostFor(ResourceType type)
    {
        return reservedFood.SafeGet(type);
    }

    /// <summary>
    /// The creatures that will find nothing to eat tonight (counted by ReserveFood).
    /// </summary>
    public int NUnfedTonight { get; private set; }

    /// <summary>
    /// The food the creatures will eat tonight is reserved, so that the pool shows what is left
    /// for the buildings (it is given back before they eat); the creatures that find none are
    /// counted.
    /// </summary>
    public void ReserveFood()
    {
        CleanReservedFood();
        NUnfedTonight = 0;
        List<Creature> creatures = Game.I.creaturesHandler.GetAllAliveCreatures();
        for (int i = 0; i < creatures.Count; i++)
        {
            Creature c = creatures[i];
            List<ResourceType> edible = c.GetEdibleFood();
            if (!c.NeedsFood || edible.Count == 0) continue;
            ResourceType food = edible.FirstOrDefault(f => Game.I.resourcesHandler.CanPayFor(f, c.FoodPortions));
            if (food == null)
            {
                NUnfedTonight++;
                continue;
            }
            Game.I.resourcesHandler.Reserve(food, c.FoodPortions);
            reservedFood[food] = FoodCostFor(food) + c.FoodPortions;
        }
    }

    /// <summary>
    /// Gives back the food reserved during the previous turn.
    /// </summary>
    public void CleanReservedFood()
    {
        foreach (var pair in reservedFood)
        {
            Game.I.resourcesHandler.UnreserveOrAdd(pair.Key, pair.Value);
        }
        reservedFood.Clear();
    }

    #endregion

    #region Actions

    /// <summary>
    /// The shared logic of an action, bound to the building and parameter; null for plain use,
    /// which the workers do on their own.
    /// </summary>
    public ActionLogic GetActionLogic(WorkAction action, int param, Building building)
    {
        if (!ActionLogicsDict.TryGetValue(action, out ActionLogic logic))
        {
            return null;
        }
        logic.building = building;
        logic.Param = param;
        return logic;
    }

    #endregion

    #region Clear, save and load

    public void Clear()
    {
        bool wasRefreshing = EnableRefreshing;
        EnableRefreshing = false;
        List<Building> buildings = new List<Building>(currentBuildings);
        for (int i = 0; i < buildings.Count; i++)
        {
            Building b = buildings[i];
            if (b == null) continue;
            b.FinalDestroy(true, false, false);
            if (b.infoUI != null)
            {
                Destroy(b.infoUI.gameObject);
            }
            Destroy(b.gameObject);
        }
        currentBuildings.Clear();
        reservedFood.Clear();
        saveData = new HandlerSaveData();
        EnableRefreshing = wasRefreshing;
    }

    /// <summary>
    /// The payload to save. Outside a load it is filled from the buildings standing now; during a
    /// load it is the empty payload the saved values are read into.
    /// </summary>
    public ISaveData SaveData
    {
        get
        {
            saveData.buildings.Clear();
            if (!Game.I.IsCurrentlyLoading)
            {
                List<MapTerrain> terrains = Game.I.mapController.GetAllInnerTerrains();
                for (int i = 0; i < currentBuildings.Count; i++)
                {
                    Building b = currentBuildings[i];
                    if (b == null || b.IsState(BuildingState.Planning) || b.IsState(BuildingState.None)) continue;
                    saveData.buildings.Add(FillSaveData(b, terrains));
                }
            }
            return saveData;
        }
    }

    private static BuildingSaveData FillSaveData(Building b, List<MapTerrain> terrains)
    {
        BuildingSaveData sd = b.saveData;
        sd.DefID = b.definition.ID;
        sd.terrainIndex = terrains.IndexOf(b.terrain);
        sd.state = b.state;
        sd.currentBuildingStage = b.CurrentBuildingStage;
        sd.currentProductionStage = b.CurrentProductionStage;
        sd.currentExchangeId = b.currentExchangeId;
        sd.activated = b.activated;
        sd.weWantThisActivated = b._weWantThisActivated;
        sd.WorkerUIDs = b.workerPips.Select(w => w.UID).ToArray();
        sd.TargetCreatureUIDs = b.targetCreatures.Select(c => c.UID).ToArray();
        sd.PlacedInsideUIDs = b.PlacedInsideCreatures.Select(c => c.UID).ToArray();
        sd.InputCreatureUID = b.InputCreature != null ? b.InputCreature.UID : 0;
        sd.ActionBuildingDefID = b.actionBuildingDef != null ? b.actionBuildingDef.ID : 0;
        sd.SpecialStateIDs = b.SSComponent.SpecialStates.Select(s => s.bssDef.ID).ToArray();
        sd.SpecialStateTurns = b.SSComponent.SpecialStates.Select(s => s.LastingTurns).ToArray();
        return sd;
    }

    /// <summary>
    /// Rebuilds the saved buildings on their terrains, in their state, stages and exchange, with
    /// their special states; their workers and reserves come back later, in the game's post-load.
    /// </summary>
    public IEnumerator LoadFromSaveDataCO()
    {
        List<BuildingSaveData> loaded = new List<BuildingSaveData>(saveData.buildings);
        bool wasRefreshing = EnableRefreshing;
        EnableRefreshing = false;
        List<MapTerrain> terrains = Game.I.mapController.GetAllInnerTerrains();
        int maxUID = 0;
        for (int i = 0; i < loaded.Count; i++)
        {
            BuildingSaveData sd = loaded[i];
            BuildingDefinition def = GetDefinitionByID(sd.DefID);
            if (def == null || sd.terrainIndex < 0 || sd.terrainIndex >= terrains.Count)
            {
                Debug.LogError($"Cannot load building with definition {sd.DefID} on terrain {sd.terrainIndex}. Skipping it.");
                continue;
            }
            // The building registers (and is named after) its saved UID.
            Building.UIDs.Set(sd.UID - 1);
            Building b = CreateBuilding(def, terrains[sd.terrainIndex]);
            RestoreBuilding(b, sd);
            maxUID = Mathf.Max(maxUID, sd.UID);
            if (i % 10 == 9) yield return null;
        }
        // New buildings take UIDs after the loaded ones.
        Building.UIDs.Set(maxUID);
        EnableRefreshing = wasRefreshing;
        HandleBuildingStatusChange(true, true, false);
    }

    private void RestoreBuilding(Building b, BuildingSaveData sd)
    {
        b.currentExchangeId = sd.currentExchangeId;
        b.StartConstructionOn(b.terrain);
        switch (sd.state)
        {
            case BuildingState.Planned:
                b.SetState(BuildingState.Planned, false);
                break;
            case BuildingState.WIP:
                b.SetState(BuildingState.Planned, false);
                b.SetState(BuildingState.WIP);
                b.ForceBuildingStage(sd.currentBuildingStage);
                break;
            case BuildingState.Built:
                b.InstantConstruction(true);
                break;
            case BuildingState.Ruins:
                b.InstantConstruction(true);
                b.SetState(BuildingState.Ruins);
                break;
        }
        b.CurrentProductionStage = sd.currentProductionStage;
        b.actionBuildingDef = sd.ActionBuildingDefID != 0 ? GetDefinitionByID(sd.ActionBuildingDefID) : null;

        // The special states come back before the saved payload: their effects (a blocked
        // production clears the action) must not undo the saved action.
        if (sd.SpecialStateIDs != null)
        {
            List<BuildingSpecialStateDefinition> bssDefs = new List<BuildingSpecialStateDefinition>(DefinitionsHelper.GetAllDefinitions<BuildingSpecialStateDefinition>());
            for (int i = 0; i < sd.SpecialStateIDs.Length; i++)
            {
                BuildingSpecialStateDefinition bssDef = bssDefs.FirstOrDefault(x => x.ID == sd.SpecialStateIDs[i]);
                if (bssDef == null || !b.AddSpecialState(bssDef, true)) continue;
                if (sd.SpecialStateTurns != null && i < sd.SpecialStateTurns.Length)
                {
                    b.GetSpecialState(bssDef).LastingTurns = sd.SpecialStateTurns[i];
                }
            }
        }

        // The saved payload becomes the building's own: UID, hit points, cap, action and the
        // creatures bound to it.
        b.saveData = sd;
        b.RecomputeMaxHipoints(true);
        b.loadedWorkerSequentialIDs = sd.WorkerUIDs ?? new int[0];
        b.loadedInputCreatureUID = sd.InputCreatureUID;
        b._weWantThisActivated = sd.weWantThisActivated;
        if (sd.activated)
        {
            b.SetActivated(true);
        }
    }

    #endregion
}
