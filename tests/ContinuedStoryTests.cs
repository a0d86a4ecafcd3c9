using System.Linq;
using Xunit;

/// <summary>
/// A story saved by its day's autosave, with a villager at work, goes on when it is continued: the
/// days pass and the building produces as before the save.
/// </summary>
public class ContinuedStoryTests
{
    [Fact]
    public void AContinuedStoryWithAVillagerAtWorkPassesItsDaysAndProduces()
    {
        string dataPath;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            session.NewGame();
            Building woodcutter = Game.I.buildingsHandler.currentBuildings.First(b => b.definition.name == "Woodcutter");
            session.Run("click " + woodcutter.name, "frames 100");
            session.PassDay();
        }

        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            session.Run("key Space", "frames 50", "click CurrentSlotMenu/BtnPlay", "frames 300");
            Assert.Equal(2, Game.CurrentDay);
            int wood = GameSession.Wood();
            session.PassDay();
            Assert.Equal(3, Game.CurrentDay);
            Assert.True(GameSession.Wood() > wood);
            wood = GameSession.Wood();
            session.PassDay();
            Assert.Equal(4, Game.CurrentDay);
            Assert.True(GameSession.Wood() > wood);
        }
    }
}
