using Xunit;

/// <summary>
/// The choices of the new game menu: the difficulty's modifiers and the elder's apply to the story.
/// </summary>
public class NewGameChoicesTests
{
    [Fact]
    public void HardRegistersItsModifiersAtANewGameAndAtALoad()
    {
        string dataPath;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100",
                "click DifficultyHard", "click NewGameMenu/BtnPlay", "frames 200", "quit");
            Assert.Equal(DifficultyChoice.HARD, Game.I.difficultyHandler.GetCurrentDifficultyChoice());
            Assert.Equal(0.3f, GConfig.I.EventClassHotnessBonus, 3);
            // The threat adapts to the village's live score.
            Assert.True(Game.I.difficultyHandler.DifficultyThreatModifier > 1.25f);
        }

        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            // The parameters outlive a session here: start from none registered, as a program started afresh.
            Game.I.difficultyHandler.SetDifficultyChoice(DifficultyChoice.NORMAL);
            Game.I.difficultyHandler.RegisterCurrentModifiers();
            Assert.Equal(0.2f, GConfig.I.EventClassHotnessBonus, 3);

            session.Run("key Space", "frames 50", "click CurrentSlotMenu/BtnPlay", "frames 300");
            Assert.True(Game.I.GameIsStarted());
            Assert.Equal(DifficultyChoice.HARD, Game.I.difficultyHandler.GetCurrentDifficultyChoice());
            Assert.Equal(0.3f, GConfig.I.EventClassHotnessBonus, 3);
        }
    }

    [Fact]
    public void AnElderChosenInTheMenuLeadsTheStoryWithItsModifiers()
    {
        using GameSession session = new GameSession();
        try
        {
            string menu = session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100",
                "click NewGameMenu/Elder", "click NewGameMenu/Elder", "frames 5", "show");
            Assert.Contains("NewGameMenu/Elder/Name: The Father", menu);

            session.Run("click NewGameMenu/BtnPlay", "frames 200");
            Assert.True(Game.I.GameIsStarted());
            Assert.Equal("Elder_Dad", Game.I.elderDefinitionHandler.GetCurrentElderDefinition().name);
            Assert.Equal(0.75f, GConfig.I.EventNatureWeight_Weather, 3);

            // The Father's village does not catch fire.
            BuildingSpecialStateDefinition fire = Game.I.specialStatesHandler.GetBSSByName("bss_fire");
            Building house = Game.I.buildingsHandler.currentBuildings[0];
            for (int i = 0; i < 10; i++)
            {
                Assert.False(house.AddSpecialState(fire));
            }
        }
        finally
        {
            // The next story is the default elder's.
            ElderDefinitionHandler elders = Game.I.elderDefinitionHandler;
            elders.SetCurrentElderDefinition(elders.GetDefaultElder());
            elders.InitialiseNewGameStart();
        }
    }
}
