using System.Linq;
using Xunit;

public class TurnTests
{
    private static int Food()
    {
        ResourcesHandler rh = Game.I.resourcesHandler;
        return rh.resourceContainers.Where(p => p.Key.name == "Fish").Sum(p => p.Value.currentValue);
    }

    [Fact]
    public void TheKeyAndTheButtonPassTheDayAndTheVillagersEat()
    {
        using GameSession session = GameSession.StartNewGame();
        int villagers = Game.I.pipsHandler.VillageSize;
        int food = Food();
        Assert.Equal(4, villagers);
        Assert.True(food >= 2 * villagers, $"food {food}");

        // The pass-turn key asks first about the idle villagers; yes passes the day.
        string asked = session.Run("key Space", "frames 5", "show");
        Assert.Contains("4 villagers have no work. Pass the day anyway?", asked);
        Assert.Equal(1, Game.CurrentDay);
        string shown = session.Run("click Yes", "frames 300", "show");
        Assert.Equal(2, Game.CurrentDay);
        Assert.Contains("TooltipDate: Day 2", shown);
        Assert.Equal(food - villagers, Food());
        Assert.Contains($"Fish: {food - villagers}", shown);

        // The button does the same.
        shown = session.Run("click NextDayButton", "frames 5", "click Yes", "frames 300", "show");
        Assert.Equal(3, Game.CurrentDay);
        Assert.Equal(food - 2 * villagers, Food());
        Assert.Contains("villagers 4", shown);
        Assert.Equal(4, Game.I.pipsHandler.VillageSize);
    }

    [Fact]
    public void AVisionIsListedOnceInRangeAndItsEventArrivesOnItsDayOnItsTargets()
    {
        using GameSession session = GameSession.StartNewGame();
        EventController ec = Game.I.eventController;
        EventPrediction prediction = ec.nextPredictionsList.OrderBy(p => p.PredictedArrivalTurn).First();
        int arrival = prediction.PredictedArrivalTurn;
        // Listed from the first day it is in vision range, once the elder's visions have begun.
        int listedFrom = System.Math.Max(arrival - prediction.VisionPredictionTurns, GConfig.I.turnsBeforeVisionsStart - 1);
        Assert.True(listedFrom < arrival && arrival < 40, $"arrival {arrival}, listed from {listedFrom}");
        ResourceType fish = Game.I.resourcesHandler.GetResourceTypeByName("Fish");

        while (Game.CurrentDay < arrival)
        {
            bool listed = Game.I.uiPredictionList.HasPrediction(prediction);
            Assert.True(listed == (Game.CurrentDay >= listedFrom), $"day {Game.CurrentDay}: listed {listed}");
            Assert.Equal(arrival - Game.CurrentDay, prediction.turnsBeforeArrival);
            // The village has no food building: what one would bring in keeps the villagers fed.
            Game.I.resourcesHandler.Add(fish, Game.I.pipsHandler.VillageSize);
            int day = Game.CurrentDay;
            session.Run("key Space", "frames 5", "click Yes", "frames 300");
            // The event that arrives shows its panel until it is closed.
            if (Game.I.arrivedEventUI.IsShown())
                session.Run("click " + Game.I.arrivedEventUI.name, "frames 300");
            Assert.Equal(day + 1, Game.CurrentDay);
        }

        // Its night is over: the event arrived and acted on its targets (villagers or buildings).
        // The list shows the event that came, for its day.
        Assert.Contains("UIPredictionsList/Prediction_" + prediction.Event.GetPrettyName(true), session.Run("show"));
        Assert.DoesNotContain(prediction, ec.nextPredictionsList);
        Assert.NotNull(prediction.Event);
        Assert.NotEqual(ec.stubEvent, prediction.Event);
        Assert.Contains(prediction.Event, ec.pastEventsList);
        bool affected = Game.I.pipsHandler.GetAllPips().Any(p => p.specialStates.Count > 0 || !p.IsAlive)
            || Game.I.buildingsHandler.currentBuildings.Any(b => b.HasAnySpecialState());
        Assert.True(affected, $"{prediction.Event.name} left no mark");
        Assert.False(Game.I.IsAnyPassTurnTime());
    }
}
