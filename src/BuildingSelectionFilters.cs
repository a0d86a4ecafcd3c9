using System;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// Which buildings a selector, a constraint or a trait means: of some definitions, traits, types,
/// family or category, with a special state, producing some resources, and in some state (active,
/// ruined, damaged, isolated, surrounded). An empty list sets no condition.
/// </summary>
[Serializable]
public class BuildingSelectionFilters
{
    [Header("Filters")]
    public BuildingDefinition[] onlyOfDefinitions;
    public BuildingTrait[] onlyWithTraits;
    public BuildingType[] onlyWithTypes;
    public BuildingType2[] onlyWithType2s;
    public BuildingFamily onlyOfFamily = BuildingFamily.None;
    public BuildingSpecialCategory onlyOfSpecialCategory;
    public BuildingSpecialStateDefinition onlyWithBSS;

    [Header("Production")]
    public ResourceType[] onlyProducingDef;
    public ResourceTrait[] onlyProducingTrait;
    public bool onlyProducing;
    /// <summary>
    /// When set, the selector defines the produced resource after selecting (overridenProducingDef).
    /// </summary>
    public bool defineResPostSelection;
    [NonSerialized] public Pointer<ResourceType> overridenProducingDef = new Pointer<ResourceType>();

    [Header("State")]
    public bool onlyActive;
    public bool onlyRuined;
    public bool canBeRuined;
    public bool onlyDamaged;
    public bool onlyIsolated;
    public bool onlyFullNeighbours;
    public bool withoutDynTraitAlready;
    /// <summary>
    /// A definition filter also matches the buildings that upgrade from one of its definitions.
    /// </summary>
    public bool checkUpgradesToo;

    #region Matching

    public List<Building> ApplyFilters(List<Building> buildings)
    {
        return ApplyFilters(buildings, new List<Building>());
    }

    /// <summary>
    /// Fills (and returns) the given list with the matching buildings, to spare a new list.
    /// </summary>
    public List<Building> ApplyFilters(List<Building> buildings, List<Building> into)
    {
        if (into == null) into = new List<Building>();
        into.Clear();
        if (buildings == null) return into;

        for (int i = 0; i < buildings.Count; i++)
        {
            if (MatchesFilter(buildings[i], true, true))
                into.Add(buildings[i]);
        }
        return into;
    }

    public List<Building> GetFromAll()
    {
        return ApplyFilters(Game.I.buildingsHandler.AllBuildings());
    }

    public List<Building> GetFromAll(List<Building> into)
    {
        return ApplyFilters(Game.I.buildingsHandler.AllBuildings(), into);
    }

    /// <summary>
    /// Whether a building matches: its definition first, then (checkState) its state and
    /// (checkProduction) what it produces.
    /// </summary>
    public bool MatchesFilter(Building b, bool checkState = true, bool checkProduction = true)
    {
        if (b == null) return false;
        if (!MatchesDefinition(b.definition, false)) return false;

        if (onlyWithTraits.HasElements())
        {
            // For an effect that gives the trait for a while, the building's definition must have
            // it and the building must not hold it already as a dynamic trait.
            bool found = withoutDynTraitAlready
                ? onlyWithTraits.Any(t => t != null && b.definition.HasTrait(t) && !b.HasTrait(t, true))
                : onlyWithTraits.Any(t => t != null && b.HasTrait(t));
            if (!found) return false;
        }

        if (onlyWithBSS != null && !b.HasSpecialState(onlyWithBSS))
            return false;

        if (checkState)
        {
            if (onlyRuined && !b.IsRuined) return false;
            if (!onlyRuined && !canBeRuined && b.IsRuined) return false;
            if (onlyDamaged && !b.IsDamaged) return false;
            if (onlyActive && (!b.IsBuilt || b.ActionChoice == null || b.ActionChoice.action == WorkAction.NONE)) return false;
            if (onlyIsolated || onlyFullNeighbours)
            {
                int built = CountBuiltNeighbours(b, out int cells);
                if (onlyIsolated && built > 0) return false;
                if (onlyFullNeighbours && (cells == 0 || built < cells)) return false;
            }
        }

        if (checkProduction)
        {
            if (onlyProducing && !b.outputResources.HasElements()) return false;
            if ((onlyProducingDef.HasElements() || onlyProducingTrait.HasElements() || overridenProducingDef.isSet)
                && !MatchesResources(b.outputResources))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Whether a definition matches the definition, type, family, category and trait filters.
    /// </summary>
    public bool MatchesFilter(BuildingDefinition def)
    {
        return MatchesDefinition(def, true);
    }

    private bool MatchesDefinition(BuildingDefinition def, bool checkTraits)
    {
        if (def == null) return false;

        if (onlyOfDefinitions.HasElements())
        {
            bool found = onlyOfDefinitions.Contains(def);
            if (!found && checkUpgradesToo)
                found = onlyOfDefinitions.Any(d => d != null && def.unlockedWithBuilding == d);
            if (!found) return false;
        }

        if (onlyWithTypes.HasElements() && !onlyWithTypes.Contains(def.buildingType1)) return false;
        if (onlyWithType2s.HasElements() && !onlyWithType2s.Contains(def.buildingType2)) return false;
        if (onlyOfFamily != BuildingFamily.None && def.Family != onlyOfFamily) return false;
        if (onlyOfSpecialCategory != default(BuildingSpecialCategory) && def.specialCategory != onlyOfSpecialCategory) return false;
        if (checkTraits && onlyWithTraits.HasElements() && !onlyWithTraits.Any(t => t != null && def.HasTrait(t))) return false;

        return true;
    }

    /// <summary>
    /// Whether some of the resources match the production filters (the overriding definition,
    /// when set, instead of the definition list).
    /// </summary>
    public bool MatchesResources(Resource[] resources)
    {
        if (resources == null) return false;

        for (int i = 0; i < resources.Length; i++)
        {
            ResourceType type = resources[i] != null ? resources[i].type : null;
            if (type == null) continue;

            if (overridenProducingDef.isSet)
            {
                if (type == overridenProducingDef.reference) return true;
                continue;
            }

            bool defOk = !onlyProducingDef.HasElements() || onlyProducingDef.Contains(type);
            bool traitOk = !onlyProducingTrait.HasElements() || onlyProducingTrait.Any(t => t != null && type.HasTrait(t));
            if (defOk && traitOk) return true;
        }
        return false;
    }

    /// <summary>
    /// How many of the cells next to the building hold another building (cells: how many there
    /// are).
    /// </summary>
    private static int CountBuiltNeighbours(Building b, out int cells)
    {
        cells = 0;
        if (b.Terrain == null || b.Terrain.cell == null) return 0;

        int n = 0;
        List<Cell> neighbours = Game.I.grid.GetNeighboursNewList(b.Terrain.cell, 1, 1, false, false);
        cells = neighbours.Count;
        for (int i = 0; i < neighbours.Count; i++)
        {
            Building other = Game.I.mapController.GetBuildingAt(neighbours[i].i, neighbours[i].j);
            if (other != null && other != b) n++;
        }
        return n;
    }

    #endregion

    #region Texts

    /// <summary>
    /// Whether the filtered buildings make pips (their production is creatures).
    /// </summary>
    public bool ProducesPips
    {
        get { return onlyProducingDef.HasElements() && onlyProducingDef.Any(r => r != null && r.IsPip); }
    }

    public string ProducedResPrettyName
    {
        get
        {
            if (overridenProducingDef.isSet && overridenProducingDef.reference != null)
                return overridenProducingDef.reference.GetPrettyName();
            if (onlyProducingDef.HasElements() && onlyProducingDef[0] != null)
                return onlyProducingDef[0].GetPrettyName();
            if (onlyProducingTrait.HasElements() && onlyProducingTrait[0] != null)
                return onlyProducingTrait[0].GetPrettyName();
            return LocalizationEngine.GetText("ui_resources");
        }
    }

    /// <summary>
    /// The filtered buildings in words: a definition, a trait, a type or family, or any building.
    /// </summary>
    public string GetPrettyName(bool usePlural = false, bool forceNoColor = false, bool withProduction = false)
    {
        string s;
        if (onlyOfDefinitions.HasElements() && onlyOfDefinitions[0] != null)
            s = onlyOfDefinitions[0].GetPrettyName(forceNoColor);
        else if (onlyWithTraits.HasElements() && onlyWithTraits[0] != null)
            s = onlyWithTraits[0].GetPrettyName(forceNoColor);
        else if (onlyWithBSS != null)
            s = onlyWithBSS.GetPrettyName(forceNoColor);
        else if (onlyWithType2s.HasElements())
            s = LocalizationEngine.GetText("building_type2_" + onlyWithType2s[0].ToString().ToLower());
        else if (onlyWithTypes.HasElements())
            s = LocalizationEngine.GetText("building_type_" + onlyWithTypes[0].ToString().ToLower());
        else if (onlyOfFamily != BuildingFamily.None)
            s = LocalizationEngine.GetText("building_family_" + onlyOfFamily.ToString().ToLower());
        else
            s = LocalizationEngine.GetText(usePlural ? "ui_buildings" : "ui_building");

        if (withProduction && (onlyProducingDef.HasElements() || onlyProducingTrait.HasElements()))
            s += " (" + ProducedResPrettyName + ")";

        return s;
    }

    public Sprite Icon
    {
        get
        {
            if (onlyOfDefinitions.HasElements() && onlyOfDefinitions[0] != null)
                return onlyOfDefinitions[0].SpecificIcon;
            if (onlyWithTraits.HasElements() && onlyWithTraits[0] != null)
                return onlyWithTraits[0].SpecificIcon;
            if (onlyWithBSS != null)
                return onlyWithBSS.Icon;
            return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.BuildingDefinition);
        }
    }

    #endregion
}
