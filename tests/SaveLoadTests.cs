using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

/// <summary>
/// The story is saved at quit and comes back as it was when the game starts
/// again in the same data folder and the player continues it from the title.
/// </summary>
public class SaveLoadTests
{
    /// <summary>
    /// What the story is made of: day and turn, resources, villagers, buildings, elder and player,
    /// known buildings, coming and listed predictions, scales, map, random state and the story's
    /// counters.
    /// </summary>
    private static string Story()
    {
        Game g = Game.I;
        StatisticType[] counters = Enum.GetValues<StatisticType>()
            .Where(t => t.ToString().StartsWith("N_") && t != StatisticType.N_MINUTES_PLAYED).ToArray();
        return string.Join("\n", new[]
        {
            $"day {Game.CurrentDay} turn {Game.CurrentTurn}",
            "resources " + string.Join(", ", g.resourcesHandler.resourceContainers.Values.OrderBy(c => c.ResourceType.ID)
                .Select(c => $"{c.ResourceType.name} {c.Available} ({c.saveData.reservedValue} reserved, {c.addedValue} added)")),
            "villagers " + string.Join(", ", g.pipsHandler.GetAllPips().OrderBy(p => p.UID)
                .Select(p => $"{p.UID} {p.name} {p.saveData.occupiedAction} at {(p.WorkingBuilding != null ? p.WorkingBuilding.UID : 0)}")),
            "buildings " + string.Join(", ", g.buildingsHandler.currentBuildings.OrderBy(b => b.UID)
                .Select(b => $"{b.UID} {b.name} {b.state} {b.CurrentBuildingStage} on {b.terrain.name}, {b.NWorkers} workers, {b.ActionChoice.action}, active {b.Activated}")),
            $"elder {g.elder.UID} {g.elderDefinitionHandler.GetCurrentElderDefinition().name}, {g.playerGameDetails.playerElderName} {g.playerGameDetails.difficulty}",
            "known " + string.Join(", ", g.researchHandler.GetKnownBuildings().Select(d => d.name)),
            "coming " + string.Join(", ", g.eventController.nextPredictionsList
                .Select(p => $"{p.eventClass?.name} {p.Event?.name} {p.turnsBeforeArrival}")),
            "listed " + string.Join(", ", g.uiPredictionList.UIPredictions.Select(u => (u as UnityEngine.Component).name)),
            "scales " + JsonConvert.SerializeObject(g.scalesHandler.AllBalances.Select(b => b.saveData)),
            "map " + string.Join(" ", g.mapController.GetAllInnerTerrains().Select(t => t.name)),
            $"random {g.cRandom.Seed} {g.cRandom.CallCount}",
            "counters " + string.Join(", ", counters.Select(t => $"{t} {g.statisticsHandler.GetValue(StatisticScope.Game, t, "total")}")),
        });
    }

    /// <summary>
    /// From the title of a game started again: a key, then the slot menu's play continues the story.
    /// </summary>
    private static string Continue(GameSession session)
    {
        string shown = session.Run("key Space", "frames 50", "click CurrentSlotMenu/BtnPlay", "frames 300", "show");
        Assert.True(Game.I.GameIsStarted());
        return shown;
    }

    [Fact]
    public void StorySavedAtQuitComesBackAsItWasWhenTheGameStartsAgain()
    {
        string dataPath;
        string story;
        string pool;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            session.NewGame();
            // On the first day, with the starting resources, a villager goes to work at the
            // village's woodcutter (its gain is booked in the pool), and a new woodcutter is
            // placed (its cost is reserved, a villager is to build it).
            Building woodcutter = Game.I.buildingsHandler.currentBuildings.First(b => b.definition.name == "Woodcutter");
            session.Run("click " + woodcutter.terrain.name, "frames 100");
            session.Run("click BuildButton", "frames 30", "click Woodcutter", "click Confirm", "frames 30");
            MapTerrain free = GameSession.FreeTerrains("Woodcutter").First();
            string shown = session.Run("click " + free.name, "frames 60", "show");
            Assert.Contains("busy 2", shown);
            Assert.Equal(BuildingState.Planned, free.Building.state);
            Assert.Equal(1, Game.CurrentDay);
            story = Story();
            pool = shown.Split('\n').First(l => l.Contains("PoolText"));
            session.Run("quit");
        }

        // The save is kept in the data folder, encrypted.
        Assert.False(File.ReadAllText(Path.Combine(dataPath, "game_0.json")).TrimStart().StartsWith("{"));

        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            string shown = Continue(session);
            Assert.DoesNotContain("Missing localization key [loading_game]", shown);
            Assert.Contains(pool, shown);
            Assert.Contains("Day 1 ", shown);
            Assert.Equal(story, Story());
        }
    }
}
