using System.Linq;
using Xunit;

public class TutorialTests
{
    private static readonly string[] NewTutorialStory = { "click DifficultyTutorial", "click NewGameMenu/BtnPlay", "frames 200" };

    /// <summary>
    /// The tutorial's tab starts a tutorial story: its first step shows from its hint, and a click on a building
    /// does nothing until the step is closed; then it puts a villager to work.
    /// </summary>
    [Fact]
    public void TheFirstStepKeepsTheBuildingsBackUntilItIsClosed()
    {
        using GameSession session = new GameSession();
        session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100");
        string shown = session.Run(NewTutorialStory.Append("key H").Append("frames 30").Append("show").ToArray());
        Assert.Contains("Tutorial_Start1/Text: This is your village.", shown);

        Building woodcutter = Game.I.buildingsHandler.currentBuildings.First(b => b.definition.name == "Woodcutter");
        session.Run("click " + woodcutter.name, "frames 30");
        Assert.Equal(0, woodcutter.NWorkers);

        session.Run("click Tutorial_Start1/Close", "frames 30", "click " + woodcutter.name, "frames 30");
        Assert.Equal(1, woodcutter.NWorkers);
    }

    /// <summary>
    /// The profile keeps the steps done: the next tutorial story skips them, until the slot menu's Reset tutorial
    /// (which also deletes the story in play) offers them again.
    /// </summary>
    [Fact]
    public void AStepDoneComesBackOnlyAfterTheReset()
    {
        using GameSession session = new GameSession();
        session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100");
        session.Run(NewTutorialStory.Append("key H").Append("click Tutorial_Start1/Close").ToArray());
        session.Run("key Escape", "frames 30", "click GameMenu/Menu/BtnTitle", "frames 200", "key Space", "frames 100",
            "click BtnDelete", "click Yes", "frames 100", "click HighscoreHandler/Screen/Close", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100");
        Assert.DoesNotContain("Hint-Tutorial_Start1", session.Run(NewTutorialStory.Append("show").ToArray()));

        session.Run("key Escape", "frames 30", "click GameMenu/Menu/BtnTitle", "frames 200", "key Space", "frames 100",
            "click BtnResetTutorial", "click Yes", "frames 30", "click Yes", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100");
        Assert.Contains("Hint-Tutorial_Start1/Text", session.Run(NewTutorialStory.Append("show").ToArray()));
    }
}
