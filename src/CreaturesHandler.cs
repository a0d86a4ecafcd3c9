using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds every creature of the village (villagers, animals, machines, the elder): creates them at
/// the start of a story, spawns new ones, finds, counts, occupies, frees and removes them, saves
/// and loads them, and gives them their day (special states, food, age) at each new day.
/// </summary>
public class CreaturesHandler : MonoBehaviour, IClearable, ISaveable
{
    /// <summary>
    /// What is saved: every creature's save data and the next UID to give.
    /// </summary>
    [Serializable]
    public class HandlerSaveData : ISaveData
    {
        public List<Creature.SaveData> creatures = new List<Creature.SaveData>();
        public int nextUID = 1;
    }

    [Tooltip("Villagers at the start of a story.")]
    public int startingPips = 4;

    private TraitDefinition _childTrait;
    private TraitDefinition _farmAnimalTrait;
    private TraitDefinition _machineTrait;
    private bool traitsLookedUp;

    /// <summary>
    /// The trait of young creatures' definitions (found by name among the traits).
    /// </summary>
    public TraitDefinition childTrait
    {
        get { LookUpTraits(); return _childTrait; }
    }

    public TraitDefinition farmAnimalTrait
    {
        get { LookUpTraits(); return _farmAnimalTrait; }
    }

    public TraitDefinition machineTrait
    {
        get { LookUpTraits(); return _machineTrait; }
    }

    private HandlerSaveData saveData = new HandlerSaveData();
    private readonly List<Creature> creatures = new List<Creature>();
    private List<CreatureDefinition> allDefinitions;
    private bool subscribed;

    private void LookUpTraits()
    {
        if (traitsLookedUp)
        {
            return;
        }
        traitsLookedUp = true;
        _childTrait = FindTrait("child");
        _farmAnimalTrait = FindTrait("farmanimal");
        _machineTrait = FindTrait("machine");
    }

    private static TraitDefinition FindTrait(string namePart)
    {
        return DefinitionsHelper.GetAllDefinitions<TraitDefinition>()
            .FirstOrDefault(t => t.name.ToLowerInvariant().Replace("_", "").Contains(namePart));
    }

    private void OnEnable()
    {
        if (subscribed || Game.I == null)
        {
            return;
        }
        Game.I.onStartNewDay += HandleNewDay;
        subscribed = true;
    }

    private void OnDestroy()
    {
        if (subscribed && Game.I != null)
        {
            Game.I.onStartNewDay -= HandleNewDay;
        }
        subscribed = false;
    }

    #region Definitions

    public List<CreatureDefinition> GetAllDefinitions()
    {
        if (allDefinitions == null)
        {
            allDefinitions = new List<CreatureDefinition>(DefinitionsHelper.GetAllDefinitions<CreatureDefinition>());
        }
        return allDefinitions;
    }

    public CreatureDefinition GetDefinitionByName(string defName)
    {
        return GetAllDefinitions().FirstOrDefault(x => x.name == defName);
    }

    public CreatureDefinition GetDefinitionByID(int id)
    {
        return GetAllDefinitions().FirstOrDefault(x => x.ID == id);
    }

    public CreatureDefinition PipDefinition
    {
        get { return GetAllDefinitions().FirstOrDefault(x => x.isPip); }
    }

    public CreatureDefinition ElderCreatureDefinition
    {
        get { return GetAllDefinitions().FirstOrDefault(x => x.isElder); }
    }

    #endregion

    #region Finding and counting

    public List<Creature> GetAllCreatures()
    {
        creatures.RemoveAll(c => c == null);
        return new List<Creature>(creatures);
    }

    public List<Creature> GetAllAliveCreatures()
    {
        return creatures.Where(c => c != null && c.IsAlive).ToList();
    }

    public List<Creature> GetCreaturesOfDefinition(CreatureDefinition def)
    {
        return creatures.Where(c => c != null && c.definition == def).ToList();
    }

    /// <summary>
    /// Alive creatures of the definition that no building or action holds.
    /// </summary>
    public List<Creature> GetUsableCreatures(CreatureDefinition def)
    {
        return creatures.Where(c => c != null && c.definition == def && c.IsAlive && c._isFree
            && !c.IsMarkedForKillingAtNight && !c.IsEventControlled).ToList();
    }

    public Creature GetCreatureByUID(int uid)
    {
        if (uid == 0)
        {
            return null;
        }
        return creatures.FirstOrDefault(c => c != null && c.UID == uid);
    }

    /// <summary>
    /// Waits while any of the creatures is still playing a course of its own (not the free one).
    /// </summary>
    public static IEnumerator AnyCreatureIsStillMovingCO(List<Creature> moving)
    {
        if (moving == null)
        {
            yield break;
        }
        // The orders start their courses at once, but give them a frame.
        yield return null;
        while (moving.Any(c => c != null && c.IsAlive && c.IsInMiddleOfCourse))
        {
            yield return null;
        }
    }

    #endregion

    #region Occupying

    public void OccupyCreature(Creature c, WorkAction action)
    {
        if (c == null)
        {
            return;
        }
        c.SetOccupied(action);
        if (Game.I.CreaturesResourcesHandler != null)
        {
            Game.I.CreaturesResourcesHandler.UpdateResourceValues();
        }
    }

    /// <summary>
    /// The creature is free again and goes about on its own.
    /// </summary>
    public void FreeCreature(Creature c)
    {
        if (c == null)
        {
            return;
        }
        c.SetFree();
        if (c.IsAlive && !c.AreMovementsBlocked())
        {
            c.PerformNewFreeCourse();
        }
        if (Game.I.CreaturesResourcesHandler != null)
        {
            Game.I.CreaturesResourcesHandler.UpdateResourceValues();
        }
    }

    #endregion

    #region Creating and removing

    private int NextUID()
    {
        int uid = Mathf.Max(1, saveData.nextUID);
        saveData.nextUID = uid + 1;
        return uid;
    }

    /// <summary>
    /// A new creature of the definition, from its prefab when it has one: a villager, the elder or
    /// another creature by the definition's kind, placed in the world but not yet anywhere.
    /// </summary>
    private Creature CreateCreature(CreatureDefinition def, int uid)
    {
        GameObject go;
        if (def.prefab != null)
        {
            go = Instantiate(def.prefab, Game.I.WorldTransform);
        }
        else
        {
            go = new GameObject();
            go.transform.SetParent(Game.I.WorldTransform, false);
        }
        Creature c = go.GetComponent<Creature>();
        if (c == null)
        {
            if (def.isPip)
            {
                c = go.AddComponent<Pipo>();
            }
            else if (def.isElder)
            {
                c = go.AddComponent<Elder>();
            }
            else
            {
                c = go.AddComponent<Creature>();
            }
        }
        c.Initialise(def, uid);
        creatures.Add(c);
        return c;
    }

    /// <summary>
    /// Spawns a creature from a side of the village at a level (outside the map, on its border,
    /// inside). With walkIn, a creature spawned outside walks into the village; otherwise it waits
    /// there for orders (events move it).
    /// </summary>
    public Creature SpawnCreature(CreatureDefinition def, SpawnPosition spawnPosition = SpawnPosition.LEFT,
        SpawnLevel spawnLevel = SpawnLevel.INSIDE, bool walkIn = true)
    {
        if (def == null)
        {
            Debug.LogError("Cannot spawn a creature without definition");
            return null;
        }
        Creature c = CreateCreature(def, NextUID());
        Vector3 villagePos = GetSpawnVillagePos(spawnPosition, spawnLevel);
        c.SetPos(MovementBehaviour.ToWorldPos(villagePos));
        if (spawnLevel == SpawnLevel.HIDDEN)
        {
            c.gameObject.SetActive(false);
        }
        if (c is Pipo pip)
        {
            SetupNewPip(pip);
        }
        else if (def.isAnimal)
        {
            MapTerrain terrain = c.CurrentTerrainBelow;
            if (terrain != null)
            {
                c.homeTerrain = terrain;
                terrain.AddSpawnedCreature(c);
            }
        }
        if (walkIn && (spawnLevel == SpawnLevel.OUTSIDE || spawnLevel == SpawnLevel.OUTER_BORDER))
        {
            c.Do_TravelToPoint(MovementBehaviour.ToWorldPos(GetSpawnVillagePos(spawnPosition, SpawnLevel.INNER_BORDER)), true);
        }
        else if (walkIn && c.isActiveAndEnabled)
        {
            c.PerformNewFreeCourse();
        }
        UpdateResources();
        return c;
    }

    /// <summary>
    /// A villager spawned by a cheat, in front of the building.
    /// </summary>
    public Creature SpawnCheatCreatureAt(Building building)
    {
        CreatureDefinition def = building is BuildingDwelling && building.definition.spawnedCreatureDefinition != null
            ? building.definition.spawnedCreatureDefinition
            : PipDefinition;
        Creature c = SpawnCreature(def, SpawnPosition.LEFT, SpawnLevel.INSIDE, true);
        if (c != null)
        {
            c.TeleportPos(building.GetWaitFrontPosition(0));
            BuildingDwelling dwelling = building as BuildingDwelling;
            if (dwelling != null && dwelling.HasSpaceForDwellers)
            {
                dwelling.AddToHome(c);
            }
        }
        return c;
    }

    /// <summary>
    /// A creature born in a building: it starts in front of it, a child for its definition's
    /// childhood turns, and lives there when the dwelling has room.
    /// </summary>
    public Creature SpawnChildAt(CreatureDefinition def, Building building)
    {
        Creature c = SpawnCreature(def, SpawnPosition.LEFT, SpawnLevel.INSIDE, false);
        c.saveData.childTurnsLeft = def.childhoodTurns;
        c.TeleportPos(building.GetWaitFrontPosition(0));
        BuildingDwelling dwelling = building as BuildingDwelling;
        if (dwelling != null && dwelling.HasSpaceForDwellers)
        {
            dwelling.AddToHome(c);
        }
        c.PerformNewFreeCourse();
        return c;
    }

    /// <summary>
    /// A new villager's parts: the first race, its adult morph, the first class.
    /// </summary>
    private void SetupNewPip(Pipo pip)
    {
        RaceDefinition race = DefinitionsHelper.GetAllDefinitions<RaceDefinition>().OrderBy(r => r.ID).FirstOrDefault();
        pip.SetRace(race);
        ClassDefinition cls = DefinitionsHelper.GetAllDefinitions<ClassDefinition>().OrderBy(x => x.ID).FirstOrDefault();
        pip.SetClass(cls, null, false);
    }

    private Vector3 GetSpawnVillagePos(SpawnPosition spawnPosition, SpawnLevel spawnLevel)
    {
        Direction side;
        Vector3 outward;
        switch (spawnPosition)
        {
            case SpawnPosition.RIGHT:
                side = Direction.E;
                outward = Vector3.right * Grid.CELL_SIZE_X;
                break;
            case SpawnPosition.TOP:
                side = Direction.N;
                outward = Vector3.up * Grid.CELL_SIZE_Y;
                break;
            case SpawnPosition.BOTTOM:
                side = Direction.S;
                outward = Vector3.down * Grid.CELL_SIZE_Y;
                break;
            default:
                side = Direction.W;
                outward = Vector3.left * Grid.CELL_SIZE_X;
                break;
        }

        MapController map = Game.I.mapController;
        Cell centre = map != null ? map.villageCenterCell : null;
        Vector3 centrePos = centre != null ? (Vector3)centre.pos : Vector3.zero;
        if (spawnLevel == SpawnLevel.INSIDE || spawnLevel == SpawnLevel.HIDDEN)
        {
            return centrePos + new Vector3(CRandom.I.FloatCosmetic(-0.5f, 0.5f) * Grid.CELL_SIZE_X,
                CRandom.I.FloatCosmetic(-0.5f, 0.5f) * Grid.CELL_SIZE_Y);
        }
        Cell cell = map != null ? map.GetSpawnCell(side) : null;
        Vector3 border = cell != null ? (Vector3)cell.pos : centrePos + outward * 3;
        switch (spawnLevel)
        {
            case SpawnLevel.OUTSIDE:
                return border + outward * 2;
            case SpawnLevel.OUTER_BORDER:
                return border + outward;
            default:
                return border;
        }
    }

    /// <summary>
    /// Takes the creature out of the village's lists (it is destroyed by the caller).
    /// </summary>
    public void RemoveCreature(Creature c)
    {
        creatures.Remove(c);
        if (Game.I != null && Game.I.elder == c)
        {
            Game.I.elder = null;
        }
        UpdateResources();
    }

    /// <summary>
    /// A creature died: it is no longer held by anything. Its corpse stays in the list.
    /// </summary>
    public void OnCreatureDied(Creature c)
    {
        c._isFree = true;
        UpdateResources();
    }

    private void UpdateResources()
    {
        if (Game.I != null && Game.I.CreaturesResourcesHandler != null && Game.Ready)
        {
            Game.I.CreaturesResourcesHandler.UpdateResourceValues();
        }
    }

    public void Clear()
    {
        for (int i = creatures.Count - 1; i >= 0; i--)
        {
            Creature c = creatures[i];
            if (c != null)
            {
                c.InterruptCourse();
                Destroy(c.gameObject);
            }
        }
        creatures.Clear();
        saveData = new HandlerSaveData();
        if (Game.I != null)
        {
            Game.I.elder = null;
        }
    }

    #endregion

    #region New story

    /// <summary>
    /// A new story: the elder and the first villagers, in the middle of the village.
    /// </summary>
    public IEnumerator InitialiseNewGameStartCO()
    {
        Clear();
        allDefinitions = null;

        CreatureDefinition elderDef = ElderCreatureDefinition;
        if (elderDef != null && GConfig.I.enableElders)
        {
            Game.I.elder = SpawnCreature(elderDef, SpawnPosition.LEFT, SpawnLevel.INSIDE, true) as Elder;
        }
        yield return null;

        CreatureDefinition pipDef = PipDefinition;
        if (pipDef != null)
        {
            for (int i = 0; i < startingPips; i++)
            {
                SpawnCreature(pipDef, SpawnPosition.LEFT, SpawnLevel.INSIDE, true);
            }
        }
        yield return null;
    }

    #endregion

    #region Days

    /// <summary>
    /// A new day: creatures marked at night die, special states go on, the living eat and age.
    /// </summary>
    public void HandleNewDay()
    {
        List<Creature> all = GetAllCreatures();
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].IsAlive && all[i].IsMarkedForKillingAtNight)
            {
                all[i].Kill();
            }
        }
        List<Creature> alive = GetAllAliveCreatures();
        for (int i = 0; i < alive.Count; i++)
        {
            alive[i].UpdateSpecialStatesTurn(alive);
        }
        for (int i = 0; i < alive.Count; i++)
        {
            if (alive[i].IsAlive)
            {
                alive[i].Eat();
            }
        }
        for (int i = 0; i < alive.Count; i++)
        {
            if (alive[i].IsAlive)
            {
                alive[i].OnNewDay();
            }
        }
        UpdateResources();
    }

    public void WholeVillage_Scared()
    {
        foreach (var c in GetAllAliveCreatures())
        {
            if (c.Free && c.CanWalk && !c.AreMovementsBlocked())
            {
                c.Do_WanderScared();
            }
        }
    }

    public void WholeVillage_Dance()
    {
        foreach (var c in GetAllAliveCreatures())
        {
            if (c.Free && c.CanWalk && !c.AreMovementsBlocked())
            {
                c.Do_Dance();
            }
        }
    }

    #endregion

    #region Save

    public ISaveData SaveData
    {
        get
        {
            if (!Game.I.IsCurrentlyLoading)
            {
                saveData.creatures.Clear();
                List<MapTerrain> terrains = Game.I.mapController.GetAllInnerTerrains();
                foreach (var c in GetAllCreatures())
                {
                    c.WriteSaveData(terrains);
                    saveData.creatures.Add(c.saveData);
                }
            }
            return saveData;
        }
    }

    /// <summary>
    /// Rebuilds the saved creatures (the buildings are already back): each one in its place, with
    /// its states, traits, links, home and parts; the buildings take their workers back later.
    /// </summary>
    public IEnumerator LoadFromSaveDataCO(MapController mapController, BuildingsHandler buildingsHandler)
    {
        List<Creature.SaveData> loaded = new List<Creature.SaveData>(saveData.creatures);
        int nextUID = saveData.nextUID;
        for (int i = creatures.Count - 1; i >= 0; i--)
        {
            if (creatures[i] != null)
            {
                creatures[i].InterruptCourse();
                Destroy(creatures[i].gameObject);
            }
        }
        creatures.Clear();
        Game.I.elder = null;
        allDefinitions = null;

        List<MapTerrain> terrains = mapController.GetAllInnerTerrains();
        for (int i = 0; i < loaded.Count; i++)
        {
            Creature.SaveData sd = loaded[i];
            CreatureDefinition def = GetDefinitionByID(sd.defID);
            if (def == null)
            {
                Debug.LogError($"Cannot load creature {sd.UID} with definition {sd.defID}. Skipping it.");
                continue;
            }
            Creature c = CreateCreature(def, sd.UID);
            c.saveData = sd;
            c.ReadSaveData(terrains);
            if (c is Elder elder && c.IsAlive)
            {
                Game.I.elder = elder;
            }
            nextUID = Mathf.Max(nextUID, sd.UID + 1);
            if (i % 10 == 9)
            {
                yield return null;
            }
        }
        saveData.creatures = loaded;
        saveData.nextUID = nextUID;

        foreach (var c in creatures)
        {
            if (c.IsAlive && c._isFree)
            {
                c.PerformNewFreeCourse();
            }
        }
        yield return null;
    }

    #endregion
}
