using Xunit;

public class StartTests
{
    [Fact]
    public void BootShowsTheTitleAndTheMenusStartANewGameOnDayOne()
    {
        using GameSession session = new GameSession();
        Assert.Contains("TitleScreen", session.Run("show"));

        // A key at the title opens the current slot menu; with no saved game, its play button leads to the new game
        // menu, whose play button starts the story.
        string shown = session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100",
            "click NewGameMenu/BtnPlay", "frames 200", "show");
        Assert.Equal(1, Game.CurrentDay);
        Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);
        // A generated map, the villagers, the elder and the year's predictions, whose visions come later.
        Assert.NotEmpty(Game.I.mapController.GetAllInnerTerrains());
        Assert.Equal(4, Game.I.pipsHandler.GetAllPips().Count);
        Assert.NotNull(Game.I.elder);
        Assert.NotEmpty(Game.I.eventController.nextPredictionsList);
        Assert.Contains("NextDayButton", shown);

        // A load that ends before its panel's first frame, as a fast one does, leaves the story unpaused.
        Game.I.loadingMessage.ShowLoading("");
        Game.I.loadingMessage.HideLoading();
        session.Run("frames 30");
        Assert.False(Game.I.IsPaused);
    }
}
