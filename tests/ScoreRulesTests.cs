using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScoreRulesTests
{
    // A counter is raised in both scopes, for its parameter and the total: the visions of a new story, and a
    // completed research, which is also worth its points in the score (each part times its weight, then
    // the difficulty). The Game-scope counts come back with the saved story and are not raised again by
    // the load; the Current scope starts again at 0.
    [Fact]
    public void AResearchScoresAndItsGameScopeCountOutlivesTheSave()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-score-" + System.Guid.NewGuid().ToString("N"));
        StatisticsHandler stats;
        int predicted;
        using (GameSession session = GameSession.StartNewGame(dataPath))
        {
            stats = Game.I.statisticsHandler;
            predicted = stats.GetValue(StatisticScope.Game, StatisticType.N_EVENTS_PREDICTED, "");
            Assert.True(predicted > 0);
            Assert.Equal(predicted, stats.GetValue(StatisticScope.Current, StatisticType.N_EVENTS_PREDICTED, ""));

            // A building of the first tier is researched, at a research point a day.
            BuildingDefinition def = Game.I.researchHandler.GetResearchableBuildings().First();
            Assert.True(Game.I.researchHandler.StartResearch(def));
            for (int i = 0; i < Game.I.researchHandler.PointsNeeded(def); i++)
            {
                session.PassDay();
            }
            Assert.True(Game.I.researchHandler.HasKnowledgeOf(def));

            foreach (StatisticScope scope in new[] { StatisticScope.Current, StatisticScope.Game })
            {
                Assert.Equal(1, stats.GetValue(scope, StatisticType.N_BUILDINGS_RESEARCHED, ""));
            }

            HighScore score = Game.I.highScoreHandler.RetrieveCurrentGameScore();
            HighscoreParams weights = GConfig.I.ScoreParams;
            Assert.Equal(1, score.nResearchUnlocks);
            Assert.Equal(Game.CurrentDay, score.turn);
            Assert.Equal(Game.I.pipsHandler.VillageSize, score.totPipsCurrent);
            Assert.Equal(Game.I.buildingsHandler.AllBuildings().Count, score.totBuildingsCurrent);
            float parts = score.turn * weights.ScorePerDay + score.nResearchUnlocks * weights.ScorePerResearchUnlocked
                + score.totPipsCurrent * weights.ScorePerCurrentPips + score.totBuildingsCurrent * weights.ScorePerCurrentBuilding
                + score.totResourcesCollected * weights.ScorePerResourceProduced;
            Assert.Equal(Mathf.FloorToInt(parts * Game.I.difficultyHandler.DifficultyThreatModifier), score.score);
            // The live score leaves out the day, the research and the difficulty.
            Assert.Equal(Mathf.FloorToInt(parts - score.turn * weights.ScorePerDay - weights.ScorePerResearchUnlocked),
                Game.I.highScoreHandler.ComputeCurrentGameScore(true));

            predicted = stats.GetValue(StatisticScope.Game, StatisticType.N_EVENTS_PREDICTED, "");
            Game.I.SaveGame();
        }

        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            session.Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 300");
            Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);
            stats = Game.I.statisticsHandler;
            Assert.Equal(predicted, stats.GetValue(StatisticScope.Game, StatisticType.N_EVENTS_PREDICTED, ""));
            Assert.Equal(0, stats.GetValue(StatisticScope.Current, StatisticType.N_EVENTS_PREDICTED, ""));
            Assert.Equal(1, stats.GetValue(StatisticScope.Game, StatisticType.N_BUILDINGS_RESEARCHED, ""));
            Assert.Equal(0, stats.GetValue(StatisticScope.Current, StatisticType.N_BUILDINGS_RESEARCHED, ""));
            Assert.Equal(1, Game.I.highScoreHandler.RetrieveCurrentGameScore().nResearchUnlocks);
        }
    }
}
