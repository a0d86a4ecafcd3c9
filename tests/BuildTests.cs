using System.Linq;
using Xunit;

public class BuildTests
{
    /// <summary>
    /// A free tile where the building can stand, within road reach of the village (and, for a
    /// building whose workers work on a neighbouring terrain, next to such a terrain).
    /// </summary>
    private static MapTerrain FreeTerrainFor(string building)
    {
        BuildingDefinition def = Game.I.buildingsHandler.GetDefinitionByName(building);
        Grid grid = Game.I.grid;
        var terrains = Game.I.mapController.GetAllInnerTerrains();
        return GameSession.FreeTerrains(building, 2)
            .OrderBy(t => def.worksOnTerrainWithTrait == null
                || terrains.Any(n => grid.Norm1Distance(t.cell, n.cell) == 1 && n.HasTrait(def.worksOnTerrainWithTrait)) ? 0 : 1)
            .First();
    }

    [Fact]
    public void ChosenBuildingIsPlacedPaidAndBuiltByVillagersOverItsTurns()
    {
        using GameSession session = GameSession.StartNewGame();
        int wood = GameSession.Wood();

        string menu = session.Run("click BuildButton", "frames 30", "show");
        Assert.Contains("Menu/List/Option3/Woodcutter [click]: Woodcutter (Wood 2)", menu);
        string hint = session.Run("click Woodcutter", "click Confirm", "frames 30", "show");
        Assert.Contains("PlacementHint: Where to build the Woodcutter?", hint);
        Assert.DoesNotContain("Menu/List", hint);

        MapTerrain terrain = FreeTerrainFor("Woodcutter");
        Assert.Contains(terrain.name + " [click]", hint);
        session.Run("click " + terrain.name, "frames 60");
        Building building = terrain.Building;
        Assert.Equal("Woodcutter", building.definition.name);
        Assert.Equal(BuildingState.Planned, building.state);
        Assert.Equal(1, building.NWorkers);
        Assert.Contains(building, Game.I.buildingsHandler.AllBuildings());

        session.PassDay();
        Assert.Equal(BuildingState.WIP, building.state);
        Assert.Equal(1, building.CurrentBuildingStage);
        Assert.Equal(2, building.MaxBuildingStage);

        session.PassDay();
        Assert.Equal(BuildingState.Built, building.state);
        // Its cost was spent; the pool may already hold the first day's wood it books once at work.
        ResourceType woodType = Game.I.resourcesHandler.GetResourceTypeByName("Wood");
        Assert.Equal(2, Game.I.statisticsHandler.GetValue(StatisticScope.Game, StatisticType.N_RESOURCES_SPENT, woodType.UNIQUE_ENTITY_ID));
        Assert.Equal(wood - 2 + (building.Activated ? building.outputResources.Sum(r => r.max) : 0), GameSession.Wood());
        // The builder stays on the job: the woodcutter works from the next day.
        session.PassDay();
        Assert.True(building.Activated);
        Assert.Equal(1, building.NWorkers);
    }

    [Fact]
    public void PlacementRefusesWhatCannotBePaidOrStandThereAndKeysMoveConfirmAndCancel()
    {
        using GameSession session = GameSession.StartNewGame();

        // The cart shed needs tools the village has not: it cannot be chosen.
        string menu = session.Run("click BuildButton", "frames 30", "click CartShed", "show");
        Assert.Contains("CartShed [click]: Cart shed (Wood 3, Tools 1) - not enough resources", menu);
        session.Run("click Confirm", "frames 30");
        Assert.False(Game.I.BuildingPlacementHandler.IsChoosingPosition());

        // A tile where a building stands is refused.
        session.Run("click BuildButton", "frames 30", "click Woodcutter", "click Confirm", "frames 30");
        Building standing = Game.I.buildingsHandler.AllBuildings().First();
        string refused = session.Run("click " + standing.terrain.name, "frames 2", "show");
        Assert.Contains("cannot be built there", refused);
        Assert.Same(standing, standing.terrain.Building);
        Assert.True(Game.I.BuildingPlacementHandler.IsChoosingPosition());

        // The arrows move the planned building over the grid; Escape cancels it.
        session.Run("key RightArrow");
        MapTerrain first = Game.I.BuildingPlacementHandler.hoveredTerrain;
        session.Run("key UpArrow");
        MapTerrain second = Game.I.BuildingPlacementHandler.hoveredTerrain;
        Assert.Equal(first.cell.j + 1, second.cell.j);
        session.Run("key Escape", "frames 2");
        Assert.False(Game.I.BuildingPlacementHandler.IsChoosingPosition());
        Assert.DoesNotContain(Game.I.buildingsHandler.currentBuildings, b => b != null && b.IsState(BuildingState.Planning));
        Assert.DoesNotContain("PlacementHint", session.Run("show"));

        // Return plans it where the arrows point.
        session.Run("click BuildButton", "frames 30", "click Woodcutter", "click Confirm", "frames 30");
        MapTerrain target = FreeTerrainFor("Woodcutter");
        Game.I.BuildingPlacementHandler.Focus(target);
        session.Run("key Return", "frames 60");
        Assert.Equal(BuildingState.Planned, target.Building.state);

        // A placement left open ends with the day.
        session.Run("click BuildButton", "frames 30", "click Woodcutter", "click Confirm", "frames 30");
        Assert.True(Game.I.BuildingPlacementHandler.IsChoosingPosition());
        Assert.DoesNotContain("PlacementHint", session.PassDay());
        Assert.False(Game.I.BuildingPlacementHandler.IsChoosingPosition());
    }
}
