using System;
using UnityEngine;

/// <summary>
/// The music: one track at a time on its AudioSource, with its volume and mute; the lounge music
/// plays in the menus. Each new track is told to musicChangeHandler (with its name).
/// </summary>
public class MusicController : MonoBehaviour
{
    public string[] gameTracks = new string[] { "music_village" };
    public string loungeTrack = "music_lounge";

    public event EventHandler<string> musicChangeHandler;

    public string CurrentTrack { get; private set; }

    public bool IsLounge { get; private set; }

    public bool Muted { get; private set; }

    public float Volume { get; private set; } = 1f;

    private int trackIndex = -1;
    private AudioSource source;

    private AudioSource Source
    {
        get
        {
            if (source == null)
            {
                source = GetComponent<AudioSource>();
            }
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.loop = true;
            }
            return source;
        }
    }

    public void PlayTrack(string trackName)
    {
        if (string.IsNullOrEmpty(trackName))
        {
            return;
        }
        Source.clip = Resources.Load<AudioClip>("Audio/" + trackName);
        Source.volume = Volume;
        RefreshMute();
        Source.Play();
        CurrentTrack = trackName;
        musicChangeHandler?.Invoke(this, trackName);
    }

    /// <summary>
    /// The next track of the game's music.
    /// </summary>
    public void PlayNextTrack()
    {
        if (gameTracks == null || gameTracks.Length == 0)
        {
            return;
        }
        trackIndex = (trackIndex + 1) % gameTracks.Length;
        PlayTrack(gameTracks[trackIndex]);
    }

    /// <summary>
    /// The lounge music (menus), or back to the game's music.
    /// </summary>
    public void SetLounge(bool choice)
    {
        if (IsLounge == choice && CurrentTrack != null)
        {
            return;
        }
        IsLounge = choice;
        if (choice)
        {
            PlayTrack(loungeTrack);
        }
        else
        {
            PlayNextTrack();
        }
    }

    public void Mute()
    {
        Muted = true;
        RefreshMute();
    }

    public void Unmute()
    {
        Muted = false;
        RefreshMute();
    }

    /// <summary>
    /// The music is silent while it is muted or the master sound is off.
    /// </summary>
    public void RefreshMute()
    {
        Source.mute = Muted || Game.I.audioController.MasterMuted;
    }

    /// <summary>
    /// A level of the options (0 to GConfig.maxMusicLevelShown).
    /// </summary>
    public void SetGlobalVolume(int level)
    {
        OConfig.Instance.musicLevel = level;
        Volume = AudioController.LevelToVolume(level);
        Source.volume = Volume;
    }
}
