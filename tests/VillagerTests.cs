using System.Linq;
using Xunit;

/// <summary>
/// Villagers assigned to work by the player: a click on a built building gives it its
/// workers (Building.ActOn), another click takes them off again.
/// </summary>
public class VillagerTests
{
    private static Building StartWithWoodcutter(GameSession session)
    {
        session.NewGame();
        Assert.True(Game.I.GameIsStarted());
        // The new village has its first wood producer, built (GConfig autoSpawnInitialWood).
        Building woodcutter = Game.I.buildingsHandler.currentBuildings.Single(b => b.definition.name == "Woodcutter");
        Assert.True(woodcutter.IsBuilt);
        return woodcutter;
    }

    [Fact]
    public void AClickOnABuildingSendsAVillagerToWorkThereAndEachDayItsWorkFillsThePool()
    {
        using GameSession session = new GameSession();
        Building woodcutter = StartWithWoodcutter(session);
        string building = woodcutter.name;
        int output = woodcutter.outputResources.Sum(r => r.max);
        int wood = GameSession.Wood();
        Assert.Contains("/" + building + " [click]", session.Run("show"));

        string shown = session.Run("click " + building, "frames 100", "show");
        Assert.Contains("free 3/4 | busy 1", shown);
        Worker worker = Assert.Single(woodcutter.GetWorkers());
        Assert.Same(woodcutter, worker.WorkingBuilding);
        Assert.True(woodcutter.Activated);

        // Two days: the worker stays on the job and each day's work is booked into the pool as the day starts.
        session.PassDay();
        session.PassDay();
        Assert.Equal(3, Game.CurrentDay);
        Assert.Same(worker, Assert.Single(woodcutter.GetWorkers()));
        Assert.Equal(wood + 3 * output, GameSession.Wood());
        // What the work produced counts for the score.
        Assert.True(Game.I.statisticsHandler.GetValue(StatisticScope.Game, StatisticType.N_RESOURCES_PRODUCED, "total") >= output);

        shown = session.Run("click " + building, "frames 100", "show");
        Assert.Contains("free 4/4 | busy 0", shown);
        Assert.Empty(woodcutter.GetWorkers());
        Assert.Null(worker.WorkingBuilding);
        Assert.False(woodcutter.Activated);
        Assert.Equal(wood + 2 * output, GameSession.Wood());
    }

    [Fact]
    public void TakenOffOnTheDayItWasAssignedTheWorkGivesBackTheGainItBooked()
    {
        using GameSession session = new GameSession();
        Building woodcutter = StartWithWoodcutter(session);
        string building = woodcutter.name;
        int wood = GameSession.Wood();

        // The day's gain is booked into the pool as the work is taken up...
        session.Run("click " + building, "frames 100");
        Assert.Equal(wood + woodcutter.outputResources.Sum(r => r.max), GameSession.Wood());

        // ...and leaves it when the worker is taken off before the day passes.
        string shown = session.Run("click " + building, "frames 100", "show");
        Assert.Contains("free 4/4 | busy 0", shown);
        Assert.Equal(wood, GameSession.Wood());

        session.Run("click NextDayButton", "frames 5", "click Yes", "frames 600");
        Assert.Equal(2, Game.CurrentDay);
        Assert.Empty(woodcutter.GetWorkers());
        Assert.Equal(wood, GameSession.Wood());
    }
}
