using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the definitions that the jobs rest on: the shipped data loads whole, and traits and
/// modifiers reach the game values they change.
/// </summary>
public class DataRulesTests
{
    [Fact]
    public void EveryShippedDefinitionLoadsWithEachReferenceResolvedToTheLoadedDefinition()
    {
        using GameSession session = new GameSession();
        string dataFolder = Path.Combine(Resources.RootPath, DataLoader.DATA_FOLDER);
        string[] files = Directory.GetFiles(dataFolder, "*.json", SearchOption.AllDirectories);
        HashSet<ScriptableObject> loaded = new HashSet<ScriptableObject>(DataLoader.LoadAll<ScriptableObject>());
        Assert.Equal(files.Length, loaded.Count);

        List<string> faults = new List<string>();
        foreach (string file in files)
        {
            string path = Path.ChangeExtension(Path.GetRelativePath(Resources.RootPath, file), null).Replace('\\', '/');
            ScriptableObject definition = Resources.Load<ScriptableObject>(path);
            Assert.Contains(definition, loaded);
            CompareWithData(JToken.Parse(File.ReadAllText(file)), definition, path, faults);
        }

        // Trait parameters and saves name a definition by its kind and ID (villager parts, which
        // share a kind, by their class and ID).
        foreach (var same in DataLoader.LoadAll<GameElementDefinition>()
                     .GroupBy(d => (d.DefType == GameDefinitionType.NONE || d.DefType == GameDefinitionType.PipDefinition
                         ? d.GetType().Name : d.DefType.ToString(), d.ID))
                     .Where(g => g.Count() > 1))
        {
            faults.Add(same.Key + " is shared by " + string.Join(", ", same.Select(d => d.name)));
        }
        Assert.True(faults.Count == 0, string.Join("\n", faults));
    }

    [Fact]
    public void TerrainTraitsReachTheOutputAndHitpointsOfTheBuildingOnTheirTile()
    {
        using GameSession session = new GameSession();
        MapRulesTests.StartNewGame(session);
        MapTerrain grass = Game.I.mapController.GetTerrain(2, 2);
        MapTerrain forest = Game.I.mapController.GetTerrain(7, 5);
        grass.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Grass"));
        forest.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Forest"));
        BuildingDefinition gatherer = DataLoader.Find<BuildingDefinition>("Gatherer");
        int fertile = DataLoader.Find<ResourceBonusMalusTerrainTrait>("Fertile_terraintrait").delta;
        int hardwood = DataLoader.Find<BonusHitpointsTerrainTrait>("Hardwood_terraintrait").BonusHitpoints;

        Building onGrass = Place(gatherer, grass);
        Building onForest = Place(gatherer, forest);

        Resource berries = Assert.Single(onGrass.outputResources);
        Assert.Equal(gatherer.resourceExchanges[0].outputResources[0].max + fertile, berries.max);
        Assert.Equal(berries.max, berries.current);
        // Paved for it, the forest tile bears it too, without the grass's bonus.
        Assert.Equal(gatherer.resourceExchanges[0].outputResources[0].max, Assert.Single(onForest.outputResources).max);
        Assert.Equal(onGrass.MaxHitpoints + hardwood, onForest.MaxHitpoints);

        // The woodcutter's affinity trait adds its bonus while a neighbouring tile is forest.
        MapTerrain cleared = Game.I.mapController.GetTerrain(2, 5);
        foreach (Cell cell in Game.I.grid.GetNeighboursForTraits(cleared.cell, SelectionGridTypeEnum.Man1).Append(cleared.cell))
        {
            Game.I.mapController.GetTerrain(cell)?.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Grass"));
        }
        BuildingDefinition woodcutter = DataLoader.Find<BuildingDefinition>("Woodcutter");
        AffinityTerrain_BuildingTrait forestLover = woodcutter.traits.OfType<AffinityTerrain_BuildingTrait>().Single();
        Building cutter = Place(woodcutter, cleared);
        int plain = woodcutter.resourceExchanges[0].outputResources[0].max + fertile;
        Assert.Equal(plain, cutter.outputResources[0].max);
        Game.I.mapController.GetTerrain(2, 6).SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Forest"));
        cutter.UpdateOutputResources();
        Assert.Equal(plain + forestLover.bonus, cutter.outputResources[0].max);
    }

    [Fact]
    public void AnElderModifierChangesItsParameterOnlyWhileItsElderIsRegistered()
    {
        using GameSession session = new GameSession();
        ElderDefinitionHandler elders = Game.I.elderDefinitionHandler;
        ElderDefinition dad = elders.GetAllElderDefinitions().Single(e => e.modifiers.modifiers.Any(t => t is FloatPercentModifier));
        FloatPercentModifier modifier = dad.modifiers.modifiers.OfType<FloatPercentModifier>().Single();
        GameParameter<float> parameter = modifier.Parameter;
        Assert.Same(PConfig.I.EventNatureWeight_Weather, parameter);
        float baseValue = parameter.BaseValue;
        try
        {
            elders.SetCurrentElderDefinition(dad);
            MapRulesTests.StartNewGame(session);
            Assert.Same(dad, elders.GetCurrentElderDefinition());
            Assert.Equal(baseValue * (1 + modifier.percentIncrease), GConfig.I.EventNatureWeight_Weather, 4);
            Assert.Equal(baseValue, parameter.BaseValue);
        }
        finally
        {
            // The next story is the default elder's.
            elders.SetCurrentElderDefinition(elders.GetDefaultElder());
            elders.InitialiseNewGameStart();
        }
        Assert.Equal(baseValue, GConfig.I.EventNatureWeight_Weather);
    }

    private static Building Place(BuildingDefinition def, MapTerrain terrain)
    {
        Building building = Game.I.buildingsHandler.CreateBuilding(def, terrain);
        building.StartConstructionOn(terrain);
        building.UpdateOutputResources();
        return building;
    }

    /// <summary>
    /// Walks a definition's JSON beside the object it gave: every key is a field the code has, every
    /// list keeps its length, every "Data/..." or "Config/..." name is the very object loaded from there.
    /// </summary>
    private static void CompareWithData(JToken data, object value, string where, List<string> faults)
    {
        switch (data)
        {
            case JObject obj:
                if (value == null)
                {
                    faults.Add(where + " is null");
                    return;
                }
                foreach (JProperty property in obj.Properties().Where(p => p.Name != "$script"))
                {
                    MemberInfo member = FindMember(value.GetType(), property.Name);
                    if (member == null)
                    {
                        faults.Add(where + "." + property.Name + " is read by nothing");
                        continue;
                    }
                    object held = member is FieldInfo field ? field.GetValue(value) : ((PropertyInfo)member).GetValue(value);
                    CompareWithData(property.Value, held, where + "." + property.Name, faults);
                }
                break;
            case JArray array:
                IList list = value as IList;
                if (list == null || list.Count != array.Count)
                {
                    faults.Add(where + " has " + (list?.Count.ToString() ?? "no") + " entries for " + array.Count);
                    return;
                }
                for (int k = 0; k < array.Count; k++)
                {
                    CompareWithData(array[k], list[k], where + "[" + k + "]", faults);
                }
                break;
            case JValue text when text.Type == JTokenType.String:
                string name = (string)text;
                if (name.StartsWith("Data/") || name.StartsWith("Config/"))
                {
                    ScriptableObject named = Resources.Load<ScriptableObject>(name);
                    if (named == null || !ReferenceEquals(named, value))
                    {
                        faults.Add(where + " does not hold " + name);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The field the loader fills from a key (case aside), else a property it can set.
    /// </summary>
    private static MemberInfo FindMember(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
        {
            MemberInfo member = (MemberInfo)t.GetFields(flags).FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? t.GetProperties(flags).FirstOrDefault(p => p.CanWrite && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (member != null)
            {
                return member;
            }
        }
        return null;
    }
}
