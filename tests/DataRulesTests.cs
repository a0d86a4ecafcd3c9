/*
 * Checks on the shipped definitions: terrain traits change the output and hitpoints of a building
 * placed on their tile, and the Woodcutter's affinity trait adds its bonus once a neighbouring
 * tile turns to forest. The expected values are read from the loaded data rather than written as
 * numbers, so the test keeps working when that data is tuned. Buildings are placed directly
 * through Place, with no input scripting.
 */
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
/// The rules of the definitions that the jobs rest on: the shipped data loads whole, and traits
/// reach the game values they change.
/// </summary>
public class DataRulesTests
{
    [Fact]
    public void TerrainTraitsReachTheOutputAndHitpointsOfTheBuildingOnTheirTile()
    {
        using GameSession session = GameSession.StartNewGame();
        MapTerrain grass = Game.I.mapController.GetTerrain(2, 2);
        MapTerrain forest = Game.I.mapController.GetTerrain(7, 5);
        // Both tiles are given known terrains, so the traits in play are fixed whatever the map
        // generated.
        grass.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Grass"));
        forest.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Forest"));
        BuildingDefinition gatherer = DataLoader.Find<BuildingDefinition>("Gatherer");
        int fertile = DataLoader.Find<ResourceBonusMalusTerrainTrait>("Fertile_terraintrait").delta;
        int hardwood = DataLoader.Find<BonusHitpointsTerrainTrait>("Hardwood_terraintrait").BonusHitpoints;

        Building onGrass = Place(gatherer, grass);
        Building onForest = Place(gatherer, forest);

        Resource berries = Assert.Single(onGrass.outputResources);
        // Expected maximum is the definition's base output plus the Fertile delta; with a base of
        // 3 and a delta of 1, the building's maximum must be 4.
        Assert.Equal(gatherer.resourceExchanges[0].outputResources[0].max + fertile, berries.max);
        // A freshly placed building starts with its output full.
        Assert.Equal(berries.max, berries.current);
        // Paved for it, the forest tile bears it too, without the grass's bonus.
        Assert.Equal(gatherer.resourceExchanges[0].outputResources[0].max, Assert.Single(onForest.outputResources).max);
        // The two Gatherers differ only by their tile, so the Hardwood bonus is the whole gap
        // between their hitpoints.
        Assert.Equal(onGrass.MaxHitpoints + hardwood, onForest.MaxHitpoints);

        // The woodcutter's affinity trait adds its bonus while a neighbouring tile is forest.
        MapTerrain cleared = Game.I.mapController.GetTerrain(2, 5);
        // The tile and all its neighbours are made Grass, so no forest touches it when the
        // Woodcutter is placed; ?. skips neighbour cells that have no terrain.
        foreach (Cell cell in Game.I.grid.GetNeighboursForTraits(cleared.cell, SelectionGridTypeEnum.Man1).Append(cleared.cell))
        {
            Game.I.mapController.GetTerrain(cell)?.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Grass"));
        }
        BuildingDefinition woodcutter = DataLoader.Find<BuildingDefinition>("Woodcutter");
        AffinityTerrain_BuildingTrait forestLover = woodcutter.traits.OfType<AffinityTerrain_BuildingTrait>().Single();
        Building cutter = Place(woodcutter, cleared);
        // On all-grass ground the Woodcutter gets only the Fertile delta, with no affinity bonus
        // yet.
        int plain = woodcutter.resourceExchanges[0].outputResources[0].max + fertile;
        Assert.Equal(plain, cutter.outputResources[0].max);
        // Tile (2, 6) is taken to be one of the neighbours cleared above; turning it to forest
        // should enable the affinity bonus.
        Game.I.mapController.GetTerrain(2, 6).SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Forest"));
        // The output is recomputed by hand after the terrain change, before its new value is
        // checked.
        cutter.UpdateOutputResources();
        Assert.Equal(plain + forestLover.bonus, cutter.outputResources[0].max);
    }

    private static Building Place(BuildingDefinition def, MapTerrain terrain)
    {
        // The building is created, its construction started on the tile and its output computed,
        // so the tile's traits are already applied when it is returned.
        Building building = Game.I.buildingsHandler.CreateBuilding(def, terrain);
        building.StartConstructionOn(terrain);
        building.UpdateOutputResources();
        return building;
    }

}
