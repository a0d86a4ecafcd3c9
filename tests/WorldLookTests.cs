using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldLookTests
{
    [Fact]
    public void PlayStartsInTheLookOfTheSeasonOfItsDay()
    {
        using GameSession session = new GameSession();
        session.NewGame();

        string season = YearController.SeasonFromAbsDay(Game.CurrentDay).ToString();
        SpriteRenderer[] trees = Object.FindObjectsOfType<ChangeForest>().SelectMany(f => f.GetComponentsInChildren<SpriteRenderer>()).ToArray();
        Assert.NotEmpty(trees);
        Assert.All(trees, sr => Assert.Equal((sr.name.Contains("Bottom") ? "TreeBottom_" : "Tree_") + season, sr.sprite.name));
        SeasonProp prop = Object.FindObjectOfType<SeasonProp>();
        Assert.Equal(season, prop.ssAnimator.Current.animationName);
        Assert.Equal("Bush_" + season, prop.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void TheTitlePlaysTheLoungeAndPlayItsTrackShownOnScreen()
    {
        using GameSession session = new GameSession();
        MusicController music = Game.I.musicController;
        Assert.Equal(music.loungeTrack, music.CurrentTrack);

        session.NewGame();
        Assert.Contains(music.CurrentTrack, music.gameTracks);
        Assert.Contains("CurrentTrackGUI/Text: " + music.CurrentTrack, session.Run("show"));
    }

    [Fact]
    public void TheScreenshotKeyWritesAnImageUnderTheDataFolder()
    {
        using GameSession session = new GameSession();
        session.NewGame();

        string shown = session.Run("key F12", "frames 2");
        string[] images = Directory.GetFiles(Path.Combine(session.DataPath, "Screenshots"), "*.png");
        Assert.Single(images);
        Assert.Contains("Screen captured.", shown);
    }
}
