using Xunit;

public class InGameMenuTests
{
    /// <summary>
    /// In play, Escape opens the game menu, which pauses; its options keep an applied change, back to the game gives
    /// the turn again, and the title keeps the story to continue from the slot menu.
    /// </summary>
    [Fact]
    public void EscapeOpensTheGameMenuWithTheOptionsAndTheTitleKeepsTheStory()
    {
        using GameSession session = GameSession.StartNewGame();
        try
        {
            string menu = session.Run("key Escape", "frames 30", "show");
            Assert.Contains("GameMenu/Menu/BtnOptions [click]", menu);
            Assert.False(InputEnabler.Instance.CanInteractInGame);

            bool faster = OConfig.Instance.fasterPassTurn;
            session.Run("click GameMenu/Menu/BtnOptions", "click TabGame", "click Option_fastpassturn_on", "click BtnApply",
                "click OptionsMessage/BtnBack", "frames 5");
            Assert.Equal(!faster, OConfig.Instance.fasterPassTurn);

            string back = session.Run("click BtnResume", "frames 30", "show");
            Assert.DoesNotContain("GameMenu", back);
            Assert.True(Game.I.CanAct());
            Assert.True(InputEnabler.Instance.CanInteractInGame);

            string title = session.Run("key Escape", "frames 30", "click BtnTitle", "frames 200", "show");
            Assert.Equal(Game.GamePhase.MAIN_MENU, Game.I.gamePhase);
            Assert.Contains("TitleScreen: Press any key", title);
            Assert.DoesNotContain("NextDayButton", title);

            session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 300");
            Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);
            Assert.Equal(1, Game.CurrentDay);
            Assert.Equal(4, Game.I.pipsHandler.GetAllPips().Count);
            Assert.True(Game.I.CanAct());
        }
        finally
        {
            OConfig.Instance = OConfig.CreateDefault();
        }
    }
}
