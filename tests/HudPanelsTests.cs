using System.Linq;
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
        session.Run("click BtnResume", "frames 30");
    }

    /// <summary>
    /// A building built by the villagers is told in the game log as the day passes.
    /// </summary>
    [Fact]
    public void TheLogTellsOfABuildingBuilt()
    {
        using GameSession session = new GameSession();
        session.NewGame();
        BuildingDefinition def = Game.I.buildingsHandler.GetDefinitionByName("Woodcutter");
        var village = Game.I.buildingsHandler.AllBuildings().ToList();
        MapTerrain terrain = Game.I.mapController.GetAllInnerTerrains().First(t => t.IsFree() && t.IsDefBuildableOn(def)
            && village.Min(b => Game.I.grid.Norm1Distance(t.cell, b.terrain.cell)) <= 2);
        session.Run("click BuildButton", "frames 30", "click Woodcutter", "click Confirm", "frames 30", "click " + terrain.name, "frames 60");
        string log = "";
        for (int day = 0; day < 2; day++)
        {
            session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes");
            for (int i = 0; i < 20; i++)
            {
                log += session.Run("frames 30", "show");
            }
        }
        Assert.Contains("GameLogGUI/Scroll/Entry(Clone)/Text: The Woodcutter is built.", log);
    }
}
