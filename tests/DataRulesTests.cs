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
    public void TerrainTraitsReachTheOutputAndHitpointsOfTheBuildingOnTheirTile()
    {
        using GameSession session = GameSession.StartNewGame();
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
        float baseValue = GConfig.I.EventNatureWeight_Weather;
        try
        {
            elders.SetCurrentElderByID(dad.ID);
            session.NewGame();
            Assert.Same(dad, elders.GetCurrentElderDefinition());
            Assert.Equal(baseValue * (1 + modifier.percentIncrease), GConfig.I.EventNatureWeight_Weather, 4);
        }
        finally
        {
            // The next story is the default elder's.
            elders.SetCurrentElderByID(elders.GetDefaultElder().ID);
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

}
