using Xunit;

/// <summary>
/// A player who shares usage data ends a story as any other: the score, the highscores, and the
/// online tables fall back to nothing shown when the service cannot be reached.
/// </summary>
public class AnalyticsEndTests
{
    [Fact]
    public void AnOptedInStoryEndsWithItsHighscoresAndTheOnlineTabFallsBack()
    {
        using (GameSession session = new GameSession())
        {
            session.Run("click BtnOptions", "frames 10", "click TabGame", "click Option_analytics_optin", "click BtnApply",
                "click OptionsMessage/BtnBack", "frames 10");
            Assert.True(GConfig.I.sendAnalytics);
            session.NewGame();

            for (int day = 0; day < 20 && !Game.I.highScoreHandler.screen.IsOpen; day++)
            {
                session.Run("click NextDayButton", "frames 5", "click ConfirmationMessage/Yes", "frames 600");
            }
            Assert.True(Game.I.highScoreHandler.screen.IsOpen, "the story did not end");
            int score = Game.I.highScoreHandler.RetrieveCurrentGameScore().score;
            Assert.Contains($"Rows/Row1/Score: {score}\n", session.Run("show"));

            string online = session.Run("click SourceTabs/BestOfAll", "frames 30", "show");
            Assert.Contains("SourceTabs/BestOfAll/Label: Best of all", online);
            Assert.Contains("Rows/Row1/Score: \n", online);

            string title = session.Run("click HighscoreHandler/Screen/Close", "frames 100", "show");
            Assert.Contains("TitleScreen", title);
            Assert.False(Game.I.GameIsStarted());
        }
    }
}
