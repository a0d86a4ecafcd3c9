using System.Collections.Generic;
using System.Linq;
using Xunit;

public class EventsTests
{
    /// <summary>
    /// The first vision is brought to tonight: the event arrives, its panel shows its name, details
    /// and effects until the player closes it, and then the day comes.
    /// </summary>
    [Fact]
    public void AnArrivedEventShowsItsPanelUntilClosed()
    {
        using GameSession session = GameSession.StartNewGame();
        EventController events = Game.I.eventController;
        EventPrediction first = events.nextPredictionsList.OrderBy(p => p.turnsBeforeArrival).First();
        first.turnsBeforeArrival = 1;
        int day = Game.CurrentDay;

        string shown = session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600", "show");
        EventDefinition arrived = events.GetTodayEvent();
        Assert.NotNull(arrived);
        Assert.True(Game.I.arrivedEventUI.IsShown());
        Assert.Equal(day, Game.CurrentDay);
        string panel = "ArrivedEvent_" + arrived.name;
        Assert.Contains($"{panel}/Title: {arrived.GetPrettyName()}\n", shown);
        Assert.Contains($"{panel}/UIArrivedEventDetails/Name: {arrived.GetPrettyName()}\n", shown);
        // Its strength is the danger the village holds: the gems of the event's scale.
        int held = Game.I.scalesHandler.GetHeldGems(first.ScaleDef, arrived.IsLucky());
        Assert.True(held > 0);
        Assert.Contains($"{panel}/UIArrivedEventDetails/Threat/Strength: {held}\n", shown);
        Assert.Contains($"{panel}/Effects_{arrived.name}/List/Row: ", shown);

        shown = session.Run("click " + panel, "frames 600", "show");
        Assert.False(Game.I.arrivedEventUI.IsShown());
        Assert.DoesNotContain(panel, shown);
        Assert.Equal(day + 1, Game.CurrentDay);
    }

    /// <summary>
    /// The player builds Doomsday: the next night it falls in ruins and the apocalypse comes, long
    /// before its day; the village, fed, lives through it and the story is won with its score.
    /// </summary>
    [Fact]
    public void DoomsdayCallsTheApocalypseEarlyAndLivingThroughItWins()
    {
        using GameSession session = GameSession.StartNewGame();
        string menu = session.Run("click BuildButton", "frames 30", "click Next", "frames 10", "show");
        Assert.Contains("Doomsday [click]: Doomsday (Wood 2)", menu);
        session.Run("click Doomsday", "click Confirm", "frames 30");
        MapTerrain terrain = GameSession.FreeTerrains("Doomsday").First();
        session.Run("click " + terrain.name, "frames 60");
        Assert.Equal(ApocalypseController.DOOMSDAY_BUILDING_ID, terrain.Building.definition.ID);

        ResourceType fish = Game.I.resourcesHandler.GetResourceTypeByName("Fish");
        // Doomsday is built in the first night and called in the next: the apocalypse starts on the third day.
        int calledOn = Game.CurrentDay + 1;
        string shown = "";
        List<string> panels = new List<string>();
        for (int day = 0; day < 40 && !Game.I.highScoreHandler.screen.IsOpen; day++)
        {
            Game.I.resourcesHandler.Add(fish, Game.I.pipsHandler.VillageSize);
            shown = session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600", "show");
            if (day == 0)
            {
                Assert.False(Game.I.eventController.ApocalypseIsOn);
                Assert.Equal(BuildingState.Built, terrain.Building.state);
            }
            if (day == 1)
            {
                Assert.True(Game.I.eventController.ApocalypseIsOn);
                Assert.Contains("Message: The Doomsday is in ruins.", shown);
                Assert.DoesNotContain(Game.I.eventController.nextPredictionsList, p => p.IncomingNature == EventNature.Season);
            }
            while (Game.I.arrivedEventUI.IsShown())
            {
                panels.Add(Game.I.arrivedEventUI.name);
                shown = session.Run("click " + Game.I.arrivedEventUI.name, "frames 600", "show");
            }
        }

        // The apocalypse brings its season event, and no other season comes during it.
        Assert.Equal("ArrivedEvent_Season_Apocalypse", panels.First());
        Assert.DoesNotContain(panels.Skip(1), p => p.StartsWith("ArrivedEvent_Season_"));
        Assert.True(Game.I.eventController.ApocalypseIsFinished());
        Assert.True(Game.I.IsGameWon());
        Assert.Equal(calledOn + Game.I.yearController.ApocalypseDuration, Game.CurrentDay);
        HighScore score = Game.I.highScoreHandler.RetrieveCurrentGameScore();
        Assert.Equal(1, score.win);
        Assert.True(score.doomsdayCalled);
        Assert.Contains($"Days the apocalypse was called early: {Game.I.yearController.DayApocalypseStarts - calledOn} (", shown);
        Assert.Contains($"EndScore/Score: {score.score}\n", shown);
    }

    /// <summary>
    /// The village's pool is over its shared cap: what the day's work brings takes the excess
    /// away from its resource, never more than there is.
    /// </summary>
    [Fact]
    public void OverTheCapTheDaysWorkTakesNoMoreThanThereIs()
    {
        using GameSession session = GameSession.StartNewGame();
        ResourcesHandler resources = Game.I.resourcesHandler;
        ResourceType fish = resources.GetResourceTypeByName("Fish");
        ResourceType wood = resources.GetResourceTypeByName("Wood");
        resources.Add(wood, 1);
        resources.resourceContainers[fish].ForceCurrentValue(resources.CurrentResourceCap + 20);

        resources.Add(wood, 3);
        Assert.Equal(0, resources.GetCurrentResourceValueForType(wood));
    }
}
