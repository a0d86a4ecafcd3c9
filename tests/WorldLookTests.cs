using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class WorldLookTests
{
    private static void AssertTheLookOf(GameSession session, Season season)
    {
        // What play shows of the world: the season's trees and bush.
        Assert.Matches($"Game/World shows: .*Tree_{season}.*TreeBottom_{season}.*Bush_{season}", session.Run("show"));
        SpriteRenderer[] trees = Object.FindObjectsOfType<ChangeForest>().SelectMany(f => f.GetComponentsInChildren<SpriteRenderer>()).ToArray();
        Assert.NotEmpty(trees);
        Assert.All(trees, sr => Assert.Equal((sr.name.Contains("Bottom") ? "TreeBottom_" : "Tree_") + season, sr.sprite.name));
        SeasonProp prop = Object.FindObjectOfType<SeasonProp>();
        Assert.Equal(season.ToString(), prop.ssAnimator.Current.animationName);
        Assert.Equal("Bush_" + season, prop.GetComponent<SpriteRenderer>().sprite.name);
    }

    /// <summary>
    /// The story starts two days before the next season (TConfig's StartDay): play shows the season of its
    /// day, then the next season's event comes, and with it the next season's look and the next track.
    /// </summary>
    [Fact]
    public void PlayShowsTheLookOfTheSeasonOfItsDayUntilTheNextSeasonComes()
    {
        using GameSession session = new GameSession();
        int startDay = TConfig.I.StartDay;
        TConfig.I.StartDay = YearController.DaysToNextSeasonFromAbsDay(1) - 2;
        try
        {
            session.NewGame();
        }
        finally
        {
            TConfig.I.StartDay = startDay;
        }
        Season season = YearController.SeasonFromAbsDay(Game.CurrentDay);
        AssertTheLookOf(session, season);
        string track = Game.I.musicController.CurrentTrack;

        Match arrived = Match.Empty;
        for (int day = 0; day < 4 && !arrived.Value.Contains("Season"); day++)
        {
            arrived = Regex.Match(session.PassDay(), @"GuiMain/(ArrivedEvent_\w+) \[click\]");
            if (arrived.Success && !arrived.Value.Contains("Season"))
                session.Run("click " + arrived.Groups[1].Value, "frames 600");
        }
        // The season's event, shown until closed, with its mini animations (the flash comes through its substitutor).
        InitialSeason seasonEvent = Assert.IsType<InitialSeason>(Game.I.eventController.currentSeasonEventLogic);
        Assert.NotNull(seasonEvent.GetComponentInChildren<FlashColorMiniAnimation>());
        session.Run("click " + arrived.Groups[1].Value, "frames 600");

        Season next = YearController.SeasonFromAbsDay(Game.CurrentDay);
        Assert.NotEqual(season, next);
        Assert.Equal(next, seasonEvent.season);
        AssertTheLookOf(session, next);
        Assert.NotEqual(track, Game.I.musicController.CurrentTrack);
        // The track changed at night: the old track's name is no longer shown.
        Assert.DoesNotContain("CurrentTrackGUI/Text: " + track, session.Run("show"));
    }

    [Fact]
    public void TheTitlePlaysTheLoungeAndPlayItsTrackShownOnScreen()
    {
        using GameSession session = new GameSession();
        MusicController music = Game.I.musicController;
        Assert.Contains("MusicController plays: " + music.loungeTrack + "\n", session.Run("show"));

        session.NewGame();
        Assert.Contains(music.CurrentTrack, music.gameTracks);
        string shown = session.Run("show");
        Assert.Contains("CurrentTrackGUI/Text: " + music.CurrentTrack, shown);
        Assert.Contains("MusicController plays: " + music.CurrentTrack + "\n", shown);
    }

    [Fact]
    public void TheScreenshotKeyWritesAnImageUnderTheDataFolder()
    {
        using GameSession session = GameSession.StartNewGame();

        string shown = session.Run("key F12", "frames 2");
        string[] images = Directory.GetFiles(Path.Combine(session.DataPath, "Screenshots"), "*.png");
        Assert.Single(images);
        Assert.Contains("Screen captured.", shown);

        // A capture that could not be written is not taken later, once it could be.
        string folder = Path.GetDirectoryName(images[0]);
        Directory.Delete(folder, true);
        File.WriteAllText(folder, "");
        session.Run("key F12", "frames 2");
        File.Delete(folder);
        session.Run("frames 2");
        Assert.False(Directory.Exists(folder));
    }
}
