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
        using (GameSession session = NewStory.Start(dataPath))
        {
            stats = Game.I.statisticsHandler;
            predicted = stats.GetValue(StatisticScope.Game, StatisticType.N_EVENTS_PREDICTED, "");
            Assert.True(predicted > 0);
            Assert.Equal(predicted, stats.GetValue(StatisticScope.Current, StatisticType.N_EVENTS_PREDICTED, ""));

            // The data's buildings are all known from the start: one is forgotten, to be researched again.
            BuildingDefinition def = Game.I.buildingsHandler.GetAllDefinitions_NoAlloc().First(d => !d.IsTask() && !d.isFakeForAction);
            ((ResearchHandler.HandlerSaveData)Game.I.researchHandler.SaveData).knownBuildingIDs.Remove(def.ID);
            Assert.True(Game.I.researchHandler.StartResearch(def));
            for (int i = 0; i < Game.I.researchHandler.researchTurns; i++)
            {
                NewStory.PassDay(session);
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

    // The online leaderboards and the mail of the history cannot be reached: with the online switch on
    // the handler has its online keeper, and the clients, when called, end at once with
    // GetLastWasError set and no scores, a missing attachment left out.
    [Fact]
    public void TheOnlineClientsTakeTheirOfflinePath()
    {
        using GameSession session = NewStory.Start();
        Assert.True(Config.USE_ONLINE_SCORES);
        OnlineScoreKeeper keeper = Game.I.highScoreHandler.GetComponent<OnlineScoreKeeper>();
        HighScore score = Game.I.highScoreHandler.RetrieveCurrentGameScore();
        HighscoreResult result = new HighscoreResult { highscores = new System.Collections.Generic.List<HighScore> { score } };
        bool done = false;
        keeper.StartCoroutine(Then(keeper.PostScoreCO(score), () => done = true));
        session.Run("frames 5");
        Assert.True(done);
        Assert.True(keeper.GetLastWasError());

        done = false;
        keeper.StartCoroutine(Then(keeper.GetScoresCO(result, score.GetFilter(HighscoreSource.BestOfFriends), 10), () => done = true));
        session.Run("frames 5");
        Assert.True(done);
        Assert.True(keeper.GetLastWasError());
        Assert.Empty(result.highscores);

        string csv = Path.Combine(session.DataPath, "history.csv");
        File.WriteAllText(csv, "day;pips\n1;4\n");
        done = false;
        MailHelper mail = MonoSingleton<MailHelper>.I;
        mail.StartCoroutine(Then(mail.SendMailCO("history", true, new[] { csv, csv + ".missing" }), () => done = true));
        session.Run("frames 5");
        Assert.True(done);
        Assert.True(mail.GetLastWasError());
    }

    private static IEnumerator Then(IEnumerator routine, System.Action after)
    {
        yield return routine;
        after();
    }
}
