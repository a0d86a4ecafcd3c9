/*
 * Two gameplay checks on buildings run through scripted input on a live session: the Father's own
 * planting yields his gem bonus once the Gatherer is built, and a dismantling cancelled by a click
 * leaves the building free to take a worker again.
 */
using System.Linq;
using Xunit;

public class BuildingFaultsTests
{
    private static int Count(string resource)
    {
        ResourcesHandler resources = Game.I.resourcesHandler;
        return resources.GetCurrentResourceValueForType(resources.GetResourceTypeByName(resource));
    }

    // The Father plants a Gatherer himself; once it grows, its Good Nature gems come (his plant bonus).
    [Fact]
    public void TheFatherFinishesWhatHePlantsAndGetsHisPlantBonus()
    {
        using GameSession session = new GameSession();
        try
        {
            // The game is opened through the title, slot and new-game menus instead of
            // StartNewGame, so the elder picked in the new-game menu is the one playing.
            session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100",
                "click NewGameMenu/Elder", "click NewGameMenu/Elder", "frames 5", "click NewGameMenu/BtnPlay", "frames 200");
            MapTerrain terrain = GameSession.FreeTerrains("Gatherer").First();
            session.Run("click BuildButton", "frames 5", "click Gatherer", "frames 5", "click Confirm", "frames 5", "click " + terrain.name, "frames 30");
            Building building = terrain.Building;
            // The elder himself must be the one worker on the new site, since the bonus under test
            // is his.
            Assert.Same(Game.I.elder, building.workerPips.Single());
            int gems = Count("Nature_Good_Gem");

            // At most three days pass, and the loop stops as soon as the Gatherer is built; if it
            // is still unbuilt after three days, the next assert fails.
            for (int day = 0; day < 3 && building.state != BuildingState.Built; day++) session.PassDay();
            Assert.Equal(BuildingState.Built, building.state);
            // The gem count is taken before the site grows, so exactly four more Good Nature gems
            // must come with the finished building.
            Assert.Equal(gems + 4, Count("Nature_Good_Gem"));
        }
        finally
        {
            // The chosen elder is game state that outlives this session, so the default elder is
            // restored even when an assert fails, and later tests start as usual.
            ElderDefinitionHandler elders = Game.I.elderDefinitionHandler;
            elders.SetCurrentElderDefinition(elders.GetDefaultElder());
            elders.InitialiseNewGameStart();
        }
    }

    // A dismantling taken back by a click on its building ends there: the building takes a worker again.
    [Fact]
    public void AnActionTakenBackLeavesTheBuildingFreeToUse()
    {
        using GameSession session = GameSession.StartNewGame();
        Building building = Game.I.buildingsHandler.AllBuildings().First(b => b.definition.name == "Woodcutter");
        session.Run("rclick " + building.name, "frames 10", "click Action_Dismantle", "frames 20");
        Assert.Equal(WorkAction.Dismantle, building.ActionChoice.action);

        // The first click on the building cancels the pending dismantle, leaving no action and no
        // worker.
        session.Run("click " + building.name, "frames 20");
        Assert.Equal(WorkAction.NONE, building.ActionChoice.action);
        Assert.Equal(0, building.NWorkers);

        // Only a second click sets the building to Use, and that click brings in one worker.
        session.Run("click " + building.name, "frames 20");
        Assert.Equal(WorkAction.Use, building.ActionChoice.action);
        Assert.Equal(1, building.NWorkers);
    }
}
