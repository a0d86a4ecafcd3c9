using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of the map that the jobs rest on: generation from the seed, paths, the tiles' resources.
/// </summary>
public class MapRulesTests
{
    [Fact]
    public void TheSameSeedGivesTheSameMapAndAnotherSeedAnother()
    {
        using GameSession session = GameSession.StartNewGame();
        MapController map = Game.I.mapController;
        int seed = map.saveData.seed;
        Assert.Equal(Game.I.cRandom.Seed, seed);
        string played = Snapshot();

        Assert.Equal(played, Rebuild(session, seed));

        string one = Rebuild(session, 1);
        string two = Rebuild(session, 2);
        Assert.NotEqual(one, two);
        Assert.Equal(one, Rebuild(session, 1));
    }

    [Fact]
    public void PathsGoTheShortestWayAroundWaterAndNoneWhenItBlocks()
    {
        using GameSession session = GameSession.StartNewGame();
        Grid grid = Game.I.grid;
        TerrainDefinition grassDef = DataLoader.Find<TerrainDefinition>("Grass");
        TerrainDefinition waterDef = DataLoader.Find<TerrainDefinition>("Water");
        foreach (MapTerrain t in Game.I.mapController.GetAllInnerTerrains())
        {
            t.ClearBuilding(true);
            t.SetTerrainDefinition(grassDef, false);
        }
        // A wall of water down column 5, open only at the top row.
        int top = grid.gridSizeY - 1;
        for (int j = 0; j < top; j++)
        {
            Game.I.mapController.GetTerrain(5, j).SetTerrainDefinition(waterDef, false);
        }
        Cell start = grid.GetCellAt(3, 3);
        Cell target = grid.GetCellAt(7, 3);

        List<Cell> path = new List<Cell>(grid.FindPathTo(start, target));
        AssertWalkable(path, start, target, false);
        Assert.Contains(grid.GetCellAt(5, top), path);
        // Up to the gap (1 across, 4 up: one diagonal step), through it straight (no corner is cut
        // beside water), and down again the same way.
        float detour = 2 * (3 + Mathf.Sqrt(2)) + 2;
        Assert.Equal(detour, PathLength(path), 3);

        // Across the water when the walk allows it: straight over.
        path = new List<Cell>(grid.FindPathTo(start, target, allowWater: true));
        AssertWalkable(path, start, target, true);
        Assert.Equal(4f, PathLength(path), 3);

        // A building planned in the gap leaves it open; built, it closes it.
        MapTerrain gap = Game.I.mapController.GetTerrain(5, top);
        Building store = Game.I.buildingsHandler.CreateBuilding(DataLoader.Find<BuildingDefinition>("Storehouse"), gap);
        store.StartConstructionOn(gap);
        Assert.Equal(detour, PathLength(grid.FindPathTo(start, target)), 3);
        store.InstantConstruction();
        Assert.Empty(grid.FindPathTo(start, target));

        // Water closes it too: no way on land.
        gap.ClearBuilding(true);
        Assert.NotEmpty(grid.FindPathTo(start, target));
        gap.SetTerrainDefinition(waterDef, false);
        Assert.Empty(grid.FindPathTo(start, target));
        Assert.NotEmpty(grid.FindPathTo(start, target, allowWater: true));
    }

    [Fact]
    public void AValuedTerrainDepletesWithWorkAndRegrowsEachDayUpToItsCap()
    {
        using GameSession session = GameSession.StartNewGame();
        MapController map = Game.I.mapController;
        MapTerrain forest = map.GetTerrain(1, 1);
        MapTerrain rocks = map.GetTerrain(8, 6);
        forest.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Forest"));
        rocks.SetTerrainDefinition(DataLoader.Find<TerrainDefinition>("Rocks"));
        // A building working a tile depletes the trait its input resource stands for.
        ValuedTerrainTrait wood = (ValuedTerrainTrait)DataLoader.Find<ResourceType>("Forest_terraintrait_res").TraitDef;
        ValuedTerrainTrait stone = DataLoader.Find<ValuedTerrainTrait>("Stone_terraintrait");
        Assert.Equal(wood.StartCap, forest.Cap);

        forest.Deplete(wood);
        forest.Deplete(wood);
        forest.Deplete(stone);
        Assert.Equal(wood.StartCap - 2, forest.Cap);
        Game.I.onStartNewDay();
        Assert.Equal(wood.StartCap - 1, forest.Cap);

        for (int k = 0; k < wood.StartCap; k++)
        {
            forest.Deplete(wood);
        }
        Assert.Equal(0, forest.Cap);
        Assert.False(forest.CanProduce());
        Assert.Equal("Forest", forest.Definition.name);
        Game.I.onStartNewDay();
        Assert.True(forest.CanProduce());
        for (int k = 0; k < wood.StartCap + 2; k++)
        {
            Game.I.onStartNewDay();
        }
        Assert.Equal(wood.StartCap, forest.Cap);

        // Exhausted rocks turn into barren land, which gives nothing and does not grow back.
        for (int k = 0; k < stone.StartCap; k++)
        {
            rocks.Deplete(stone);
        }
        Assert.Equal(stone.TransformingOnDepletion, rocks.Definition);
        Game.I.onStartNewDay();
        Assert.Equal(0, rocks.Cap);
        Assert.False(rocks.CanProduce());
    }

    private static string Rebuild(GameSession session, int seed)
    {
        Game.I.cRandom.Seed = seed;
        Game.I.StartCoroutine(Game.I.mapController.InitialiseNewGameStartCO());
        // The map is spread over frames by a time budget.
        for (int k = 0; k < 1000 && !Game.I.mapController.saveData.generated; k++)
        {
            session.Run("frames 1");
        }
        // The map uses its own numbers: the game's rolls are left as they were.
        Assert.Equal(0, Game.I.cRandom.CallCount);
        Assert.Equal(seed, Game.I.mapController.saveData.seed);
        return Snapshot();
    }

    /// <summary>
    /// Each tile's terrains and height, the outer sides, the village's centre.
    /// </summary>
    private static string Snapshot()
    {
        MapController map = Game.I.mapController;
        IEnumerable<string> tiles = map.GetAllInnerTerrains().Select(t => t.cell.i + "," + t.cell.j + ":" + t.Definition.name
            + string.Concat(t.additionalDefinitions.Select(d => "+" + d.name)) + "^" + t.Height);
        IEnumerable<string> sides = new[] { Game.I.grid.GetOuterCellAt(0, -1), Game.I.grid.GetOuterCellAt(-1, 0) }
            .Concat(new[] { Game.I.grid.GetOuterCellAt(0, Game.I.grid.gridSizeY), Game.I.grid.GetOuterCellAt(Game.I.grid.gridSizeX, 0) })
            .Select(c => map.GetOuterTerrain(c)?.Definition?.name);
        Assert.Equal(Game.I.grid.gridSizeX * Game.I.grid.gridSizeY, map.GetAllInnerTerrains().Count);
        return string.Join(" ", tiles) + " | " + string.Join(",", sides) + " | " + map.villageCenterCell.i + "," + map.villageCenterCell.j;
    }

    private static void AssertWalkable(List<Cell> path, Cell start, Cell target, bool allowWater)
    {
        Assert.Same(start, path.First());
        Assert.Same(target, path.Last());
        for (int k = 1; k < path.Count; k++)
        {
            int di = path[k].i - path[k - 1].i;
            int dj = path[k].j - path[k - 1].j;
            Assert.True(Mathf.Abs(di) <= 1 && Mathf.Abs(dj) <= 1 && (di != 0 || dj != 0), "a step jumps");
            Assert.True(allowWater || !Game.I.mapController.GetTerrain(path[k]).Watery, "the path crosses water");
        }
    }

    private static float PathLength(List<Cell> path)
    {
        float length = 0;
        for (int k = 1; k < path.Count; k++)
        {
            bool diagonal = path[k].i != path[k - 1].i && path[k].j != path[k - 1].j;
            length += diagonal ? Mathf.Sqrt(2) : 1;
        }
        return length;
    }

}
