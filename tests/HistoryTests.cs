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
            while (days < 20 && !Game.I.highScoreHandler.screen.IsOpen)
            {
                session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600");
                days++;
            }
            Assert.True(Game.I.highScoreHandler.screen.IsOpen, "the story did not end");
            Assert.True(days >= 3);

            string dir = Path.Combine(session.DataPath, "Logs", "History");
            string csv = Directory.GetFiles(dir, "history_*.csv").Single();
            string[] rows = File.ReadAllLines(csv);
            Assert.StartsWith("Day,Events,BuiltBuildings,MeaningfulChoices,MeaningfulEvents,", rows[0]);
            // A row per day passed, the fish in store among its values.
            Assert.Equal(days + 1, rows.Length);
            Assert.Contains("stat:Current:C_RESOURCES_CURRENT:", rows[0]);
            Assert.StartsWith("3,", rows[3]);
            Assert.Single(Directory.GetFiles(dir, "history_*.json"));
        }
    }
}
