using Xunit;

public class StartTests
{
    [Fact]
    public void BootShowsTheTitleAndAKeyStartsANewGameOnDayOne()
    {
        using GameSession session = new GameSession();
        Assert.Contains("TitleScreen", session.Run("show"));

        string shown = session.Run("key Space", "frames 200", "show");
        Assert.Equal(1, Game.CurrentDay);
        Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);
        Assert.Equal(4, Game.I.pipsHandler.GetAllPips().Count);
        Assert.NotNull(Game.I.elder);
        Assert.Contains("NextDayButton", shown);
    }
}
