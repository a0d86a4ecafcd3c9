/*
 * End-to-end checks on the history CSV written under the session's data folder, at Logs/History:
 * its header, one row per day, the number format of the statistics, and its companion JSON. Each
 * test plays whole days through the UI, then reads the latest history_*.csv, so it depends on the
 * game's save and quit paths writing that file.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The story's history: a value of each statistic and the day's events per day, written under the
/// data folder when the story ends.
/// </summary>
public class HistoryTests
{
    [Fact]
    public void AStoryWritesItsHistoryOfEachDayAtItsEnd()
    {
        using (GameSession session = new GameSession())
        {
            session.NewGame();
            // The village's starting buildings, each counted once.
            Assert.Equal(Game.I.buildingsHandler.currentBuildings.Count,
                Game.I.statisticsHandler.GetValue(StatisticScope.Game, StatisticType.N_BUILDINGS_BUILT, "total"));

            int days = 0;
            // Days are passed until the high-score screen opens, which marks the story's end; the
            // cap of 20 keeps a story that never ends from looping forever.
            while (days < 20 && !Game.I.highScoreHandler.screen.IsOpen)
            {
                session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600");
                days++;
            }
            Assert.True(Game.I.highScoreHandler.screen.IsOpen, "the story did not end");
            Assert.True(days >= 3);

            string dir = Path.Combine(session.DataPath, "Logs", "History");
            // Each save of the story writes its history: the last, at the end, holds every day.
            string csv = Directory.GetFiles(dir, "history_*.csv").Max();
            string[] rows = File.ReadAllLines(csv);
            Assert.StartsWith("Day,Events,BuiltBuildings,MeaningfulChoices,MeaningfulEvents,", rows[0]);
            // A row per day passed, the fish in store among its values.
            Assert.Equal(days + 1, rows.Length);
            Assert.Contains("stat:Current:C_RESOURCES_CURRENT:", rows[0]);
            // The first column is the day number and equals the row's index, so row 3 is day 3.
            Assert.StartsWith("3,", rows[3]);
            // Each statistic's value with two decimals.
            Assert.All(rows[1].Split(',').Skip(5), value => Assert.Matches(@"^-?\d+\.\d\d$", value));
            // Each CSV has a JSON file of the same name beside it.
            Assert.Contains(Path.ChangeExtension(csv, ".json"), Directory.GetFiles(dir, "history_*.json"));
        }
    }

    [Fact]
    public void ABuildingIsOnTheRowOfTheDayWhoseNightBuiltItAndQuitWritesTheHistory()
    {
        using (GameSession session = GameSession.StartNewGame())
        {
            MapTerrain terrain = GameSession.FreeTerrains("Woodcutter").First();
            session.Run("click BuildButton", "frames 30", "click Woodcutter", "click Confirm", "frames 30", "click " + terrain.name, "frames 60");
            int day = 0;
            // The loop stops on the day the Woodcutter stands built, so `day` is the count of days
            // it took, at most five.
            while (day < 5 && terrain.Building.state != BuildingState.Built)
            {
                session.PassDay();
                day++;
            }
            // One more day passes, so there is a row after the building's row, and that row must
            // not name the building again.
            session.PassDay();
            session.Run("quit");

            string csv = Directory.GetFiles(Path.Combine(session.DataPath, "Logs", "History"), "history_*.csv").Max();
            string[] rows = File.ReadAllLines(csv);
            // `day` + 1 days were passed in all, plus the header line: if building took 2 days,
            // the file has 4 lines.
            Assert.Equal(day + 2, rows.Length);
            Assert.Equal(day.ToString(), rows[day].Split(',')[0]);
            // Column 2, BuiltBuildings, of the building's row holds exactly the Woodcutter entry.
            Assert.Equal("Woodcutter - ", rows[day].Split(',')[2]);
            Assert.DoesNotContain("Woodcutter", rows[day + 1]);
        }
    }

    [Fact]
    public void AStoryContinuedFromTheTitleInTheSameRunWritesEachEntryOnce()
    {
        using (GameSession session = GameSession.StartNewGame())
        {
            // The story is left for the title and continued in the same run before a research
            // choice, so any handler hooked up twice would record that choice twice.
            session.Run("key Escape", "frames 10", "click GameMenu/Menu/BtnTitle", "frames 100",
                "key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 300", "click ResearchButton", "click Quarry", "click Back");
            session.PassDay();
            session.Run("quit");

            string csv = Directory.GetFiles(Path.Combine(session.DataPath, "Logs", "History"), "history_*.csv").Max();
            // The exact match on MeaningfulChoices for day 1 fails if the Quarry entry appears
            // more than once.
            Assert.Equal("Quarry started - ", File.ReadAllLines(csv)[1].Split(',')[3]);
        }
    }
}
