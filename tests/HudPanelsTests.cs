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
        using GameSession session = GameSession.StartNewGame();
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
    /// A building built by the villagers is told in the game log as the day passes; hovering its icon there shows
    /// its tooltip, and the encyclopedia's key over it opens the encyclopedia at it; hovering the building shows it too.
    /// </summary>
    [Fact]
    public void TheLogTellsOfABuildingBuiltWithItsTooltipAndEncyclopedia()
    {
        using GameSession session = GameSession.StartNewGame();
        Plan(session, "Woodcutter");
        string log = "";
        for (int i = 0; i < 80 && !log.Contains("Entry(Clone)/Text: The Woodcutter is built."); i++)
        {
            if (i % 40 == 0)
            {
                session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes");
            }
            log = session.Run("frames 15", "show");
        }
        Assert.Contains("GameLogGUI/Scroll/Entry(Clone)/Text: The Woodcutter is built.", log);

        string tooltip = session.Run("hover GameLogGUI/Scroll/Entry(Clone)/Icon", "frames 2", "show");
        Assert.Contains("ToolTipPopUp/TooltipText: Woodcutter", tooltip);
        string opened = session.Run("key Tab", "frames 2", "show");
        Assert.Contains("Eventopedia/Title: Woodcutter", opened);
        Assert.DoesNotContain("TooltipText:", session.Run("hover", "click Eventopedia/Close", "show"));
        string building = Game.I.buildingsHandler.AllBuildings().First(b => b.definition.name == "Woodcutter").name;
        Assert.Contains("ToolTipPopUp/TooltipText: Woodcutter", session.Run("hover " + building, "frames 2", "show"));
    }

    /// <summary>
    /// Planting unlocks the plants' hint: the hints' key shows it over the game, and its close button closes it.
    /// </summary>
    [Fact]
    public void PlantingUnlocksTheHintThatTheHintsKeyShows()
    {
        using GameSession session = GameSession.StartNewGame();
        Assert.DoesNotContain("Hint-", session.Run("key H", "frames 30", "show"));

        Plan(session, "Gatherer");
        string hint = session.Run("key H", "frames 30", "show");
        Assert.Contains("Layer_TUTORIAL/InstructionMessage/Hint-Build_plants/Title: Plants", hint);
        Assert.False(Game.I.CanAct());

        string closed = session.Run("click Hint-Build_plants/Close", "frames 30", "show");
        Assert.DoesNotContain("Hint-", closed);
        Assert.True(Game.I.CanAct());
    }

    /// <summary>
    /// The title's news button opens the news, which close; in play, the HUD's villagers button opens the recap of
    /// every villager, which closes again.
    /// </summary>
    [Fact]
    public void NewsAndTheVillagersRecapOpenAndClose()
    {
        using GameSession session = new GameSession();
        string news = session.Run("click BtnNews", "frames 30", "key Space", "frames 30", "show");
        Assert.DoesNotContain("CurrentSlotMenu", news);
        Assert.Contains("NewsMessage/Text: The village log now tells", news);
        Assert.DoesNotContain("NewsMessage", session.Run("click NewsMessage/Close", "frames 30", "show"));

        session.NewGame();
        string recap = session.Run("click BtnRecap", "frames 30", "show");
        Assert.Equal(4, recap.Split('\n').Count(l => l.EndsWith("Recap/List/Villager(Clone)/State: Alive")));
        Assert.Contains("Villager(Clone)/Name: Villager", recap);
        Assert.False(Game.I.CanAct());
        Assert.DoesNotContain("Recap/", session.Run("click Recap/Close", "frames 30", "show"));
        Assert.True(Game.I.CanAct());
    }

    /// <summary>
    /// Beside the date, the HUD shows the story's play time, which counts the minutes played.
    /// </summary>
    [Fact]
    public void TheHudShowsThePlayTime()
    {
        using GameSession session = new GameSession();
        Assert.DoesNotContain("TimeUI", session.Run("show"));
        session.NewGame();
        Assert.Contains("TooltipDate/TimeUI: 0h:00m", session.Run("show"));
        Assert.Contains("TooltipDate/TimeUI: 0h:01m", session.Run("frames 1800", "show"));
        // A story played for more than a day counts its hours on.
        Game.I.playerGameDetails.saveData.storyPlayTime = 25 * 3600 + 120;
        Assert.Contains("TooltipDate/TimeUI: 25h:02m", session.Run("frames 1", "show"));
    }

    /// <summary>
    /// The building chosen in the build list shows in the building's panel with its costs (a cost's tooltip names its
    /// resource); the panel goes once the choice is confirmed.
    /// </summary>
    [Fact]
    public void TheChosenBuildingShowsItsCostsInItsPanel()
    {
        using GameSession session = GameSession.StartNewGame();
        string info = session.Run("click BuildButton", "frames 30", "click Fishery", "frames 2", "show");
        Assert.Contains("BuildingInfo/Name: Fishery", info);
        Assert.Contains("BuildingInfo/Costs/Pops/Cost0: 2", info);
        Assert.DoesNotContain("Pops/Cost1", info);
        Assert.Contains("ToolTipPopUp/TooltipText: Wood", session.Run("hover BuildingInfo/Costs/Pops/Cost0", "show"));

        Assert.DoesNotContain("BuildingInfo", session.Run("hover", "click Woodcutter", "click Confirm", "frames 5", "show"));
    }

    /// <summary>
    /// A vision that foretells its event lists it on the HUD with its threat, its targets and the threat values of
    /// its scale (the first vision, brought to the first day of visions, foretells a wildfire).
    /// </summary>
    [Fact]
    public void AForetoldEventShowsItsThreatAndTargetsInTheList()
    {
        using GameSession session = GameSession.StartNewGame();
        EventController events = Game.I.eventController;
        EventPrediction first = events.nextPredictionsList.OrderBy(p => p.turnsBeforeArrival).First();
        first.Event = events.GetEventByName("Nature_Wildfire");
        first.turnsBeforeArrival = GConfig.I.turnsBeforeVisionsStart + 1;
        ResourceType fish = Game.I.resourcesHandler.GetResourceTypeByName("Fish");
        string shown = "";
        for (int day = 0; day < 12 && !Game.I.uiPredictionList.HasPrediction(first); day++)
        {
            Game.I.resourcesHandler.Add(fish, Game.I.pipsHandler.VillageSize);
            shown = session.Run("key Space", "frames 5", "click Yes", "frames 300", "show");
        }

        string item = "UIPredictionsList/Prediction_Wildfire_" + first.turnsBeforeArrival;
        ScaleCondition cond = first.Event.scaleConditions[0];
        string targets = EventController.LoadEventLogicPrefab(first.Event).GetComponent<EventSelector>().NumberText;
        Assert.Contains($"{item}/Threat/Level: Level {first.ShownLevel}\n", shown);
        Assert.Contains($"{item}/Targets/List/Row: Buildings: {targets}\n", shown);
        Assert.Contains($"{item}/ThreatValues/List/Row: {System.Math.Abs(cond.ActualMinValue)} to {System.Math.Abs(cond.ActualMaxValue)}\n", shown);
    }

    /// <summary>
    /// A vision's row names what it foresees in words, not by its string keys: its class while it comes, its event on
    /// the night it arrives (the first vision, brought to the first day of visions).
    /// </summary>
    [Fact]
    public void AVisionsRowNamesItsClassAndThenItsEventInWords()
    {
        using GameSession session = GameSession.StartNewGame();
        EventPrediction first = Game.I.eventController.nextPredictionsList.OrderBy(p => p.turnsBeforeArrival).First();
        first.turnsBeforeArrival = GConfig.I.turnsBeforeVisionsStart;
        ResourceType fish = Game.I.resourcesHandler.GetResourceTypeByName("Fish");
        string shown = "";
        for (int day = 0; day < 20 && !Game.I.arrivedEventUI.IsShown(); day++)
        {
            Game.I.resourcesHandler.Add(fish, Game.I.pipsHandler.VillageSize);
            shown += session.Run("key Space", "frames 5", "click Yes", "frames 300", "show");
        }

        string kind = first.eventClass.PrettyName, name = first.Event.GetPrettyName();
        // A string key missing from the language shows as [key].
        Assert.DoesNotContain("[", kind);
        Assert.Contains($"UIPredictionsList/Prediction_{kind}_1: {kind}: 1\n", shown);
        Assert.Contains($"UIPredictionsList/Prediction_{name}_0: {name}: 0\n", shown);
    }

    /// <summary>
    /// Beside the villagers' counts, the farm animals' counts show once the village has one (a sheep joins it); the
    /// stock counts it too.
    /// </summary>
    [Fact]
    public void AFarmAnimalShowsItsCountsBesideTheVillagers()
    {
        using GameSession session = GameSession.StartNewGame();
        Assert.DoesNotContain("CreaturesResourcesUI", session.Run("show"));

        CreatureDefinition sheep = Game.I.creaturesHandler.GetDefinitionByName("Sheep");
        Game.I.creaturesHandler.SpawnCreature(sheep);
        string counts = session.Run("frames 5", "show");
        Assert.Contains($"ActionsUI/Counts: free 4/4 | busy 0 | children 0 | villagers {Game.I.pipsHandler.VillageSize}\n", counts);
        Assert.Contains("ActionsUI/CreaturesResourcesUI/Pivot/Creature(Clone)/Total [click]: 1\n", counts);
        Assert.Contains("ActionsUI/CreaturesResourcesUI/Pivot/Creature(Clone)/Free [click]: 1\n", counts);
        Assert.Equal(1, Game.I.resourcesHandler.GetCurrentResourceValueForType(sheep.resourceDef));
    }

    private static void Plan(GameSession session, string building)
    {
        MapTerrain terrain = GameSession.FreeTerrains(building).First();
        session.Run("click BuildButton", "frames 30", "click " + building, "click Confirm", "frames 30", "click " + terrain.name, "frames 60");
    }
}
