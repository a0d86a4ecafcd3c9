using Xunit;

public class ResearchTests
{
    // R opens the tree; a locked tier is refused, the pick of an open one starts its research and a second
    // pick while it is under way is refused; back closes the tree. A day's research point completes it: the
    // building is known and in the build list, the next tier opens, and the score counts the research.
    [Fact]
    public void AResearchPickedInTheTreeMakesItsBuildingBuildable()
    {
        using GameSession session = GameSession.StartNewGame();
        ResearchHandler research = Game.I.researchHandler;
        BuildingDefinition quarry = Game.I.buildingsHandler.GetDefinitionByName("Quarry");
        Assert.False(research.HasKnowledgeOf(quarry));

        string tree = session.Run("key R", "frames 30", "show");
        Assert.True(Game.I.researchTree.IsOpen);
        Assert.Contains("Entries/Quarry [click]: Tier 1: Quarry (1 points)", tree);
        Assert.Contains("Entries/Workshop [click]: Tier 2: Workshop (2 points) - locked", tree);

        Assert.Contains("EH: Tier 2 is not open yet.", session.Run("click Workshop", "frames 2"));
        Assert.False(research.IsCurrentlyResearchingSomething());
        session.Run("click Quarry", "frames 2");
        Assert.True(research.IsResearching(quarry));
        Assert.Contains("EH: Another research is under way.", session.Run("click Quarry", "frames 2"));
        session.Run("key Escape", "frames 30");
        Assert.False(Game.I.researchTree.IsOpen);

        session.PassDay();
        Assert.True(research.HasKnowledgeOf(quarry));
        Assert.Equal(2, research.CurrentMaxUnlockedTier);
        Assert.Contains("Quarry [click]: Quarry (Wood 3)", session.Run("click BuildButton", "frames 30", "show"));
        Assert.Equal(1, Game.I.highScoreHandler.RetrieveCurrentGameScore().nResearchUnlocks);
    }
}
