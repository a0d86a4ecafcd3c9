using Xunit;

public class HudPanelsTests
{
    /// <summary>
    /// The day's question is a panel over the game: Escape answers No without opening the game menu; in the game
    /// menu's options, Escape closes the options screen.
    /// </summary>
    [Fact]
    public void EscapeAnswersTheQuestionAndClosesTheOptions()
    {
        using GameSession session = new GameSession();
        session.NewGame();
        string asked = session.Run("click NextDayButton", "frames 30", "show");
        Assert.Contains("Layer_PANELS_MAIN/ConfirmationMessage/No [click]", asked);
        Assert.False(InputEnabler.Instance.CanInteractInGame);

        string answered = session.Run("key Escape", "frames 30", "show");
        Assert.DoesNotContain("ConfirmationMessage", answered);
        Assert.DoesNotContain("GameMenu", answered);
        Assert.Equal(1, Game.CurrentDay);

        string options = session.Run("key Escape", "frames 20", "click GameMenu/Menu/BtnOptions", "frames 5", "key Escape", "frames 5", "show");
        Assert.False(Game.I.optionsMessage.IsOpen);
        Assert.Contains("GameMenu/Menu/BtnResume", options);
    }
}
