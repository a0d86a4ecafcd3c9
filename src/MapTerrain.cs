using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tile of the village map: the cell it stands on, its terrain definition (plus the definitions
/// laid over it, such as a bounty), the resource cap of its valued trait (depleted by the work done
/// on it, regrowing each day), the building placed on it and the one hidden under it while a task
/// is performed there, and the wild creatures spawned on it.
/// </summary>
public class MapTerrain : GameWorldElement, ITerrainSelectable, IGameplayElement, IPointerClickHandler, IPointerEnterHandler
{
    /// <summary>
    /// Extra pixel depth of the tiles: negative, so they stay behind everything on the same row.
    /// </summary>
    public const int BASE_TERRAIN_DEPTH = -40;

    public Cell cell;

    public List<TerrainDefinition> additionalDefinitions = new List<TerrainDefinition>();

    public MapTerrainSaveData saveData = new MapTerrainSaveData();

    private TerrainDefinition definition;

    private Building building;

    private Building hiddenBuilding;

    private readonly List<Creature> spawnedCreatures = new List<Creature>();

    private ParameterizedTrait[] staticParTraits;

    private DynamicTraits dynamicTraits = new DynamicTraits();

    /// <summary>
    /// The terrain whose values the trait views show: the one under the cursor.
    /// </summary>
    public static MapTerrain cachedTerrain
    {
        get
        {
            if (Game.I == null || Game.I.BuildingPlacementHandler == null)
            {
                return null;
            }
            return Game.I.BuildingPlacementHandler.hoveredTerrain;
        }
    }

    #region Definition

    public TerrainDefinition Definition
    {
        get { return definition; }
    }

    public bool Outer
    {
        get { return definition != null && definition.outer; }
    }

    public bool Watery
    {
        get { return definition != null && definition.isWater; }
    }

    /// <summary>
    /// 0 for water, 1 for land, 2 for high land (the path finder can be kept above a height).
    /// </summary>
    public int Height
    {
        get { return saveData.Height; }
        set { saveData.Height = value; }
    }

    /// <summary>
    /// What is left of the resource of the valued trait.
    /// </summary>
    public int Cap
    {
        get { return saveData.Cap; }
    }

    /// <summary>
    /// The traits of the definition and of the definitions laid over it, with their parameters.
    /// </summary>
    public ParameterizedTrait[] StaticParTraits
    {
        get
        {
            if (staticParTraits == null)
            {
                List<ParameterizedTrait> list = new List<ParameterizedTrait>();
                if (definition != null)
                {
                    list.AddRange(definition.AllTraits.r);
                }
                for (int i = 0; i < additionalDefinitions.Count; i++)
                {
                    if (additionalDefinitions[i] != null)
                    {
                        list.AddRange(additionalDefinitions[i].AllTraits.r);
                    }
                }
                staticParTraits = list.ToArray();
            }
            return staticParTraits;
        }
    }

    /// <summary>
    /// Sets the definition the map generation chose (no previous one is recorded).
    /// </summary>
    public void Initialise(Cell cell, TerrainDefinition definition, int height)
    {
        this.cell = cell;
        cell.terrain = this;
        this.definition = definition;
        saveData.Height = height;
        saveData.PrevDefID = -1;
        staticParTraits = null;
        ResetCap();
        RefreshView();
    }

    public void AddDefinition(TerrainDefinition def)
    {
        if (def == null || additionalDefinitions.Contains(def))
        {
            return;
        }
        additionalDefinitions.Add(def);
        staticParTraits = null;
        RefreshView();
    }

    /// <summary>
    /// Turns the tile into another terrain; the old definition is kept in PrevDefID. With refresh
    /// the building standing here reconsiders its production.
    /// </summary>
    public void SetTerrainDefinition(TerrainDefinition def, bool refresh = true)
    {
        if (def == null || def == definition)
        {
            return;
        }
        saveData.PrevDefID = definition != null ? definition.ID : -1;
        definition = def;
        if (def.isWater)
        {
            saveData.Height = 0;
        }
        else if (saveData.Height == 0)
        {
            saveData.Height = 1;
        }
        staticParTraits = null;
        ResetCap();
        RefreshView();
        if (Game.I != null && Game.I.grid != null)
        {
            Game.I.grid.ClearDistanceCache();
        }
        if (Game.I != null && Game.I.mapController != null)
        {
            Game.I.mapController.OnTerrainChanged(this);
        }
        if (refresh && building != null)
        {
            building.NeedsRefresh = true;
        }
    }

    /// <summary>
    /// After a load: the saved definition and the saved data.
    /// </summary>
    public void LoadSaveData(TerrainDefinition def, MapTerrainSaveData data)
    {
        if (def != null)
        {
            definition = def;
        }
        staticParTraits = null;
        if (data != null)
        {
            saveData = data;
        }
        RefreshView();
    }

    public bool HasDefinition(TerrainDefinition def)
    {
        if (def == null)
        {
            return false;
        }
        if (SameDefinition(definition, def))
        {
            return true;
        }
        for (int i = 0; i < additionalDefinitions.Count; i++)
        {
            if (SameDefinition(additionalDefinitions[i], def))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasTrait(TerrainTrait trait)
    {
        if (trait == null)
        {
            return false;
        }
        if (definition != null && definition.HasTrait(trait))
        {
            return true;
        }
        for (int i = 0; i < additionalDefinitions.Count; i++)
        {
            if (additionalDefinitions[i] != null && additionalDefinitions[i].HasTrait(trait))
            {
                return true;
            }
        }
        return dynamicTraits.Has(trait);
    }

    private static bool SameDefinition(TerrainDefinition a, TerrainDefinition b)
    {
        if (a == null || b == null)
        {
            return false;
        }
        return a == b || a.ID == b.ID;
    }

    private T FirstTraitOfType<T>() where T : TerrainTrait
    {
        ParameterizedTrait[] traits = StaticParTraits;
        for (int i = 0; i < traits.Length; i++)
        {
            if (traits[i].trait is T found)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// A building standing here gets the hitpoints bonus of the terrain.
    /// </summary>
    public void FilterMaxHitpoints(ref int maxHitpoints)
    {
        ParameterizedTrait[] traits = StaticParTraits;
        for (int i = 0; i < traits.Length; i++)
        {
            if (traits[i].trait is BonusHitpointsTerrainTrait bonus)
            {
                maxHitpoints += bonus.BonusHitpoints;
            }
        }
    }

    /// <summary>
    /// Every trait lets the terrain produce, and its valued resource is not exhausted.
    /// </summary>
    public bool CanProduce()
    {
        ParameterizedTrait[] traits = StaticParTraits;
        for (int i = 0; i < traits.Length; i++)
        {
            if (traits[i].trait is TerrainTrait terrainTrait && !terrainTrait.CanProduce())
            {
                return false;
            }
        }
        if (FirstTraitOfType<ValuedTerrainTrait>() != null && saveData.Cap <= 0)
        {
            return false;
        }
        return true;
    }

    #endregion

    #region Resources

    private void ResetCap()
    {
        ValuedTerrainTrait valued = FirstTraitOfType<ValuedTerrainTrait>();
        saveData.Cap = valued != null ? valued.StartCap : 0;
    }

    /// <summary>
    /// One unit of the valued resource is taken; when none is left the trait decides what becomes
    /// of the tile.
    /// </summary>
    public void Deplete(ValuedTerrainTrait trait)
    {
        if (trait == null || !HasTrait(trait) || saveData.Cap <= 0)
        {
            return;
        }
        saveData.Cap--;
        if (saveData.Cap <= 0)
        {
            saveData.Cap = 0;
            trait.OnDepletion(this);
        }
    }

    /// <summary>
    /// Each day the valued resource grows back by one, up to its start cap, unless the terrain
    /// blocks growth.
    /// </summary>
    public void Regrow()
    {
        ValuedTerrainTrait valued = FirstTraitOfType<ValuedTerrainTrait>();
        if (valued == null || saveData.Cap >= valued.StartCap)
        {
            return;
        }
        if (FirstTraitOfType<BlockGrowthTerrainTrait>() != null)
        {
            return;
        }
        saveData.Cap++;
    }

    #endregion

    #region Buildings

    /// <summary>
    /// The building standing here, a task included.
    /// </summary>
    public Building Building
    {
        get { return building; }
    }

    /// <summary>
    /// The building kept under a task performed on this tile.
    /// </summary>
    public Building HiddenBuilding
    {
        get { return hiddenBuilding; }
    }

    public bool HasHiddenBuilding
    {
        get { return hiddenBuilding != null; }
    }

    /// <summary>
    /// The real building of the tile: the standing one unless it is a task, else the hidden one.
    /// </summary>
    public Building ActualBuilding
    {
        get
        {
            if (building != null && !building.definition.IsTask())
            {
                return building;
            }
            return hiddenBuilding;
        }
    }

    public bool HasBuilding()
    {
        return building != null;
    }

    public bool HasNonTaskBuilding()
    {
        return ActualBuilding != null;
    }

    public bool IsFree()
    {
        return building == null && hiddenBuilding == null;
    }

    bool ITerrainSelectable.IsFree
    {
        get { return IsFree(); }
    }

    public int DistFromVillage
    {
        get { return Game.I.BuildingPlacementHandler.DistanceFromVillage(this); }
    }

    /// <summary>
    /// The definition may stand on this tile: an inner, buildable terrain that the building's own
    /// rules accept.
    /// </summary>
    public bool IsDefBuildableOn(BuildingDefinition def)
    {
        if (def == null || definition == null || definition.outer || !definition.buildable)
        {
            return false;
        }
        return def.CanBuildOn(this);
    }

    /// <summary>
    /// A new building stands here; a building already standing is kept hidden under it.
    /// </summary>
    public void SetBuilding(Building b)
    {
        if (b == building)
        {
            return;
        }
        if (building != null)
        {
            if (hiddenBuilding != null)
            {
                Building older = hiddenBuilding;
                hiddenBuilding = null;
                DestroyBuilding(older, false, true);
            }
            hiddenBuilding = building;
            if (hiddenBuilding.feedback != null)
            {
                hiddenBuilding.feedback.Hide();
            }
        }
        building = b;
        if (b != null)
        {
            b.SetTerrain(this);
        }
        RefreshWalkability();
    }

    /// <summary>
    /// The planned building is confirmed by the player.
    /// </summary>
    public void ActionConfirmHouse()
    {
        if (building != null)
        {
            building.ConfirmPlanned();
        }
    }

    /// <summary>
    /// The pointer (or the keys' focus) is on the tile: a building being placed is shown here.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        Game.I.BuildingPlacementHandler.Focus(this);
    }

    /// <summary>
    /// A click on the tile while a building is being placed puts it here. Otherwise it acts on
    /// the building standing here, as a click on the building does (Building.ActOn).
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        BuildingPlacementHandler placement = Game.I.BuildingPlacementHandler;
        if (placement.IsChoosingPosition() && Game.I.CanAct())
        {
            placement.PlaceOn(this);
        }
        else if (ActualBuilding != null && !placement.IsCurrentlyBuilding())
        {
            ActualBuilding.ActOn();
        }
    }

    /// <summary>
    /// Destroys the standing building for good; a building hidden under it stands again.
    /// </summary>
    public void ClearBuilding(bool forceClear = false)
    {
        Building b = building;
        building = null;
        if (b != null)
        {
            DestroyBuilding(b, forceClear, false);
        }
        RestoreHiddenBuilding();
        RefreshWalkability();
    }

    /// <summary>
    /// The hidden building stands again when nothing else stands here.
    /// </summary>
    public void RestoreHiddenBuilding()
    {
        if (hiddenBuilding == null || building != null)
        {
            return;
        }
        building = hiddenBuilding;
        hiddenBuilding = null;
        if (building.feedback != null)
        {
            building.feedback.RefreshPostLoad();
        }
        RefreshWalkability();
    }

    /// <summary>
    /// The real building falls to ruins (a planted one is simply removed).
    /// </summary>
    public void RuinBuilding()
    {
        Building b = ActualBuilding;
        if (b == null || b.IsRuined)
        {
            return;
        }
        if (b.definition.IsPlanted)
        {
            if (b == building)
            {
                ClearBuilding(false);
            }
            else
            {
                hiddenBuilding = null;
                DestroyBuilding(b, false, true);
            }
            return;
        }
        b.Ruin();
    }

    private static void DestroyBuilding(Building b, bool forceClear, bool wasHidden)
    {
        b.FinalDestroy(forceClear, wasHidden);
        // Its label and its feedback were made for it alone.
        if (b.infoUI != null)
        {
            Object.Destroy(b.infoUI.gameObject);
        }
        if (b.feedback != null)
        {
            Object.Destroy(b.feedback.gameObject);
        }
        Object.Destroy(b.gameObject);
    }

    private void RefreshWalkability()
    {
        if (Game.I != null && Game.I.grid != null)
        {
            Game.I.grid.ClearDistanceCache();
        }
    }

    /// <summary>
    /// Puts an object on the tile, as its child with reparent.
    /// </summary>
    public override void PlaceHere(GameObject go, bool reparent = false)
    {
        if (go == null)
        {
            return;
        }
        if (reparent)
        {
            go.transform.SetParent(transform, true);
        }
        go.transform.position = transform.position;
    }

    #endregion

    #region Creatures

    /// <summary>
    /// The wild creatures that live on this tile.
    /// </summary>
    public List<Creature> CurrentSpawnedCreatures
    {
        get
        {
            spawnedCreatures.RemoveAll(c => c == null);
            return spawnedCreatures;
        }
    }

    public bool HasSpawnedCreatures
    {
        get { return CurrentSpawnedCreatures.Count > 0; }
    }

    public void AddSpawnedCreature(Creature creature)
    {
        if (creature != null && !spawnedCreatures.Contains(creature))
        {
            spawnedCreatures.Add(creature);
        }
    }

    public void RemoveSpawnedCreature(Creature creature)
    {
        spawnedCreatures.Remove(creature);
    }

    public int NCreaturesOfDef(CreatureDefinition def)
    {
        int n = 0;
        List<Creature> creatures = CurrentSpawnedCreatures;
        for (int i = 0; i < creatures.Count; i++)
        {
            if (def == null || creatures[i].definition == def)
            {
                n++;
            }
        }
        return n;
    }

    /// <summary>
    /// Sets a creature (or any world element) on a random spot of the tile; moveStraigt places it
    /// there at once, without snapping to the pixel grid.
    /// </summary>
    public void PlaceCreatureHere(GameWorldElement el, bool moveStraigt)
    {
        if (el == null)
        {
            return;
        }
        Vector3 offset = new Vector3((CRandom.I.FloatCosmetic() - 0.5f) * Grid.CELL_HALFSIZE_X,
            (CRandom.I.FloatCosmetic() - 0.5f) * Grid.CELL_HALFSIZE_Y, 0f);
        Vector3 p = transform.position + offset;
        if (Game.I != null && Game.I.grid != null)
        {
            p = Game.I.grid.FixPosDepthOnGrid(p);
        }
        el.SetPos(p, moveStraigt);
    }

    #endregion

    #region Gameplay element

    GameElementDefinition IGameplayElement.Definition
    {
        get { return definition; }
    }

    public void AddDynamicTrait(ParameterizedTrait ptr, int duration = 0)
    {
        if (ptr == null || ptr.trait == null)
        {
            return;
        }
        ptr.trait.SetEncountered();
        dynamicTraits.Add(ptr, duration);
        RefreshTraitsUI();
    }

    /// <summary>
    /// A day passed: the dynamic traits with a duration count down.
    /// </summary>
    public void DecreaseTraitDurations()
    {
        if (dynamicTraits.DecreaseDurations().Count > 0)
        {
            RefreshTraitsUI();
        }
    }

    /// <summary>
    /// A tile has no traits view of its own: the views read its traits when they show it.
    /// </summary>
    public void RefreshTraitsUI()
    {
    }

    /// <summary>
    /// The camera goes to the tile, which pulses.
    /// </summary>
    public void PulseFocus()
    {
        Pulse();
        CameraZoomer.I.MoveTo(transform.position, true);
    }

    public void AddTag(TraitDefinition tagTrait, int level, GameElementDefinition gedTarget, GameElementDefinition gedCondition,
        LabelDefinition labelDef = null)
    {
        AddDynamicTrait(new ParameterizedTrait(tagTrait, level, gedTarget, gedCondition, labelDef));
    }

    public string OwnName(bool forceNoColor = false)
    {
        return definition != null ? definition.GetPrettyName(forceNoColor) : name;
    }

    #endregion

    #region View

    /// <summary>
    /// The tile's colours follow its definition.
    /// </summary>
    private void RefreshView()
    {
        if (definition == null)
        {
            return;
        }
        name = $"T_{(cell != null ? cell.i : -1)}_{(cell != null ? cell.j : -1)}_{definition.name}";
        ColorizedTile tile = GetComponentInChildren<ColorizedTile>(true);
        if (tile != null)
        {
            tile.SetColor(definition.baseColor);
            tile.SetColor(definition.detailColor, 1, true);
        }
    }

    #endregion
}
