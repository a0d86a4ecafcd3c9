using System;
using UnityEngine;

/// <summary>
/// Counts real play time: always for the profile, and for the story while one is played
/// (kept in the story's PlayerGameDetails). Paused time is not counted.
/// </summary>
public class PlayTimeHandler : MonoBehaviour
{
    public float ProfilePlayTime
    {
        get { return Game.I.PlayerProfileData.saveData.profilePlayTime; }
    }

    public float CurrentStoryTotalPlayTime
    {
        get { return Game.I.playerGameDetails.saveData.storyPlayTime; }
    }

    public TimeSpan CurrentStoryTotalPlayTimeSpan
    {
        get { return TimeSpan.FromSeconds(CurrentStoryTotalPlayTime); }
    }

    private void Update()
    {
        Game game = Game.I;
        if (game == null || !Game.Ready || game.IsPaused)
        {
            return;
        }

        float delta = Time.unscaledDeltaTime;
        game.PlayerProfileData.saveData.profilePlayTime += delta;
        if (game.GameIsStarted())
        {
            game.playerGameDetails.saveData.storyPlayTime += delta;
        }
    }
}
