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
        using GameSession session = new GameSession();
        session.NewGame();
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
        Assert.Contains($"{panel}/Effects_{arrived.name}/List/Row: ", shown);

        shown = session.Run("click " + panel, "frames 600", "show");
        Assert.False(Game.I.arrivedEventUI.IsShown());
        Assert.DoesNotContain(panel, shown);
        Assert.Equal(day + 1, Game.CurrentDay);
    }
}
