using System;
using System.Linq;
using Xunit;

public class EndTests
{
    private const int DAYS_MAX = 20;

    /// <summary>
    /// Passes the days, nobody at work, until the story ends and its highscores show; gives what
    /// the screen shows then.
    /// </summary>
    private static string PassDaysUntilTheEnd(GameSession session)
    {
        for (int day = 0; day < DAYS_MAX && !Game.I.highScoreHandler.screen.IsOpen; day++)
        {
            session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600");
        }
        Assert.True(Game.I.highScoreHandler.screen.IsOpen, "the story did not end");
        return session.Run("show");
    }

    private static int ScoreOf(HighScore hs)
    {
        HighscoreHandler handler = Game.I.highScoreHandler;
        float points = Enum.GetValues(typeof(ScoreType)).Cast<ScoreType>().Sum(t => hs.GetValue(t) * handler.GetMultiplier(t));
        return (int)Math.Floor(points * Game.I.difficultyHandler.DifficultyThreatModifier);
    }

    [Fact]
    public void AStarvedVillageEndsTheStoryWithItsScoreKeptInTheHighscores()
    {
        string dataPath;
        HighScore first;
        using (GameSession session = new GameSession())
        {
            dataPath = session.DataPath;
            session.NewGame();
            string shown = PassDaysUntilTheEnd(session);

            // Lost: no villager alive, the score of the days lived shown and first in the table.
            Assert.Empty(Game.I.pipsHandler.GetAllAlivePips_NoAlloc());
            Assert.False(Game.I.IsGameWon());
            first = Game.I.highScoreHandler.RetrieveCurrentGameScore();
            Assert.Equal(Game.CurrentDay, first.turn);
            Assert.Equal(0, first.win);
            Assert.Equal(ScoreOf(first), first.score);
            Assert.Contains($"EndScore/Score: {first.score}\n", shown);
            Assert.Contains($"Rows/Row1/Score: {first.score}\n", shown);
            Assert.Contains("Rows/Row2/Score: \n", shown);
            // Ended, the story has nothing to continue even while its highscores are open.
            Assert.False(Game.I.SaveGameData.HasGameToLoad());

            // Closed, the story is over: the title, and nothing left to continue.
            string title = session.Run("click HighscoreHandler/Screen/Close", "frames 100", "show");
            Assert.Contains("TitleScreen", title);
            Assert.DoesNotContain("NextDayButton", title);
            Assert.False(Game.I.GameIsStarted());
            Assert.False(Game.I.SaveGameData.HasGameToLoad());
        }

        // A later run in the same folder: the new story's end lists the stored score beside its own.
        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            // The table shown before any choice of difficulty is the stored normal one.
            Game.I.highScoreHandler.ShowHighScores();
            Assert.Contains($"Rows/Row1/Score: {first.score}\n", session.Run("frames 5", "show"));
            session.Run("click HighscoreHandler/Screen/Close", "frames 100");

            session.NewGame();
            string shown = PassDaysUntilTheEnd(session);
            HighScore second = Game.I.highScoreHandler.RetrieveCurrentGameScore();
            int[] expected = { first.score, second.score };
            Array.Sort(expected);
            Assert.Contains($"Rows/Row1/Score: {expected[1]}\n", shown);
            Assert.Contains($"Rows/Row2/Score: {expected[0]}\n", shown);
            Assert.Contains("Rows/Row3/Score: \n", shown);
        }
    }

    /// <summary>
    /// The win: the village lives through the apocalypse. The calendar brings it some 340 days in,
    /// so the day count is moved to its eve, and then to the eve of its end.
    /// </summary>
    [Fact]
    public void LivingThroughTheApocalypseWinsTheStory()
    {
        using GameSession session = GameSession.StartNewGame();
        int wonBefore = Game.I.PlayerProfileData.saveData.nWonStories;

        Game.CurrentDay = GConfig.I.TurnApocalypseForcefullyStarts;
        session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600",
            "click ArrivedEvent_Season_Apocalypse", "frames 600");
        Assert.True(Game.I.eventController.ApocalypseIsOn);
        Assert.False(Game.I.highScoreHandler.screen.IsOpen);

        Game.CurrentDay = GConfig.I.TurnApocalypseForcefullyStarts + Game.I.yearController.ApocalypseDuration - 1;
        string shown = session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600", "show");
        Assert.True(Game.I.eventController.ApocalypseIsFinished());
        Assert.True(Game.I.highScoreHandler.screen.IsOpen);
        Assert.True(Game.I.IsGameWon());
        HighScore score = Game.I.highScoreHandler.RetrieveCurrentGameScore();
        Assert.Equal(1, score.win);
        Assert.Equal(ScoreOf(score), score.score);
        Assert.Contains($"EndScore/Score: {score.score}\n", shown);
        Assert.Equal(wonBefore + 1, Game.I.PlayerProfileData.saveData.nWonStories);

        // The slot menu counts the story won.
        string slot = session.Run("click HighscoreHandler/Screen/Close", "frames 100", "key Space", "frames 100", "show");
        Assert.Contains($"WonStories: {wonBefore + 1}\n", slot);
    }
}
