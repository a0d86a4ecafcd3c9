using Xunit;

public class MenuTests
{
    /// <summary>
    /// In the new game menu the chosen difficulty asks first and the story starts with it. Back at the title in a new
    /// run, the slot menu offers to continue or delete the saved story.
    /// </summary>
    [Fact]
    public void TheMenusLeadFromTheTitleToANewGameAndThenToContinueIt()
    {
        string dataPath;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100");
            string asked = session.Run("click DifficultyHarder", "click NewGameMenu/BtnPlay", "frames 5", "show");
            Assert.Contains("DifficultyTabs/Chosen: Harder", asked);
            Assert.Contains("ConfirmationMessage/Question", asked);
            Assert.Equal(Game.GamePhase.MAIN_MENU, Game.I.gamePhase);

            session.Run("click Yes", "frames 200");
            Assert.Equal(DifficultyChoice.HARDER, Game.I.playerGameDetails.difficulty);
            Assert.True(Game.I.CanAct());
        }

        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            string slot = session.Run("key Space", "frames 100", "show");
            Assert.Contains("CurrentSlotMenu/BtnDelete", slot);
            // The saved story's progress counts the game's own days, not the calendar's before its start.
            Assert.Contains("CurrentSlotMenu/Progress: Day 1, year 0,", slot);

            session.Run("click CurrentSlotMenu/BtnPlay", "frames 300");
            Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);
            Assert.True(Game.I.CanAct());
            Assert.Equal(1, Game.CurrentDay);
        }
    }

    /// <summary>
    /// The options screen opens from the title; an applied change is saved with the options and comes back in the
    /// next run, a change left unapplied is dropped by Back.
    /// </summary>
    [Fact]
    public void AnAppliedOptionIsKeptAndAnUnappliedOneIsDropped()
    {
        string dataPath;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            string shown = session.Run("click BtnOptions", "click TabGame", "show");
            Assert.Contains("Option_fastpassturn_on/Value: Off", shown);

            session.Run("click Option_fastpassturn_on", "click BtnApply", "click Option_superfastpassturn_on", "click OptionsMessage/BtnBack");
            Assert.True(OConfig.Instance.fasterPassTurn);
            Assert.False(OConfig.Instance.superPassTurn);
            Assert.DoesNotContain("OptionsMessage", session.Run("show"));
        }

        // What the stored options give, not what this process still holds.
        OConfig.Instance = OConfig.CreateDefault();
        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            Assert.True(OConfig.Instance.fasterPassTurn);
            string shown = session.Run("click BtnOptions", "click TabGame", "show");
            Assert.Contains("Option_fastpassturn_on/Value: On", shown);
            Assert.Contains("Option_superfastpassturn_on/Value: Off", shown);
        }
    }

    /// <summary>
    /// Deleting the saved story asks first, shows the highscores, and once they close leads to the new game menu.
    /// </summary>
    [Fact]
    public void DeletingTheSavedStoryLeadsToTheNewGameMenu()
    {
        string dataPath;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            session.NewGame();
            Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);
        }

        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnDelete", "click No");
            Assert.True(Game.I.SaveGameData.HasGameToLoad());

            session.Run("click CurrentSlotMenu/BtnDelete", "click Yes", "frames 30");
            Assert.False(Game.I.SaveGameData.HasGameToLoad());

            string shown = session.Run("click HighscoreHandler/Screen/Close", "frames 100", "show");
            Assert.Contains("NewGameMenu/BtnPlay", shown);
            Assert.DoesNotContain("CurrentSlotMenu/BtnDelete", shown);
        }
    }
}
