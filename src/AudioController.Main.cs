/*
 * Plays named or given clips through one AudioSource per clip key and channel, created on first
 * use under this object and reused afterwards. Each channel's AudioConfig holds its sources,
 * volume and mute state. A source's volume is fixed from the call's volume, the channel volume and
 * the master volume when it starts. Mute changes are pushed to every existing source by
 * RefreshSources. Playing on the Voice channel restarts the worker voice cooldown, which Update
 * counts down each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sounds: each is played by an AudioSource of its channel (SfxType), which keeps its
/// own volume and mute under the master ones. Clips come from Resources/Audio/ by name.
/// </summary>
public class AudioController : MonoSingleton<AudioController>
{
    /// <summary>
    /// The clips of one voice (VoiceDict).
    /// </summary>
    [Serializable]
    public class AudioClipList
    {
    }

    public const float MAX_SFX_VOLUME = 1f;

    /// <summary>
    /// After a voice, the workers keep quiet this long.
    /// </summary>
    public float workVoiceCooldownTime = 3f;

    /// <summary>
    /// Seconds left before workers may speak again. Update lowers it by frame time, so it can end
    /// slightly below zero.
    /// </summary>
    public float WorkVoiceCooldown { get; private set; }

    public bool MasterMuted { get; private set; }

    public float MasterVolume { get; private set; } = 1f;

    private readonly Dictionary<SfxType, AudioConfig> configs = new Dictionary<SfxType, AudioConfig>();
    /// <summary>
    /// Clips loaded by name, including the clips created for names that Resources had no file for.
    /// </summary>
    private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public AudioConfig Config(SfxType type)
    {
        AudioConfig config;
        // A channel asked for the first time gets a new AudioConfig(1f), which is kept for later
        // calls.
        if (!configs.TryGetValue(type, out config))
        {
            config = new AudioConfig(1f);
            configs[type] = config;
        }
        return config;
    }

    private void Update()
    {
        if (WorkVoiceCooldown > 0)
        {
            WorkVoiceCooldown -= Time.deltaTime;
        }
    }

    #region Play

    public void Play(string clipName, float delay = 0f, float pitchVariation = 0f, bool loop = false, bool ignorePause = false,
        float volume = 1f, bool spatialized = false, SfxType type = SfxType.Sfx, bool jingle = false)
    {
        if (string.IsNullOrEmpty(clipName))
        {
            // An empty name plays nothing, so no source or clip is made for it.
            return;
        }
        // Playing by name is non-spatial by default, so the source sits at this object's position.
        PlayClip(clipName, LoadClip(clipName), transform.position, delay, pitchVariation, loop, ignorePause, volume, spatialized, type);
    }

    public void Play(Vector3 position, AudioClip clip, float delay = 0f, float pitchVariation = 0f, bool loop = false, bool ignorePause = false,
        float volume = 1f, bool spatialized = false, SfxType type = SfxType.Sfx, bool jingle = false)
    {
        if (clip == null)
        {
            return;
        }
        // The source is keyed by the clip's name. Stop with that name therefore reaches this
        // source, and two different clips with the same name share one source.
        PlayClip(clip.name, clip, position, delay, pitchVariation, loop, ignorePause, volume, spatialized, type);
    }

    private void PlayClip(string key, AudioClip clip, Vector3 position, float delay, float pitchVariation, bool loop, bool ignorePause,
        float volume, bool spatialized, SfxType type)
    {
        AudioConfig config = Config(type);
        // The same key and channel give the same source, so a new Play replaces whatever that
        // source was playing.
        AudioSource source = SourceFor(config, key, type);
        source.transform.position = spatialized ? position : transform.position;
        source.clip = clip;
        source.loop = loop;
        source.ignoreListenerPause = ignorePause;
        source.spatialBlend = spatialized ? 1f : 0f;
        // The pitch is 1 plus a uniform offset; for example, pitchVariation 0.1 gives a pitch
        // between 0.9 and 1.1.
        source.pitch = 1f + (pitchVariation != 0f ? UnityEngine.Random.Range(-pitchVariation, pitchVariation) : 0f);
        // For example, volume 0.8 with channel volume 0.5, equalization 1 and master 1 gives 0.4.
        // Later volume changes do not touch a playing source; they apply only on its next Play.
        source.volume = Mathf.Clamp01(volume) * config.volume * config.Equalization * MasterVolume;
        source.mute = config.muted || MasterMuted;
        if (delay > 0f)
        {
            source.PlayDelayed(delay);
        }
        else
        {
            source.Play();
        }

        // Any Voice clip, whatever its delay, restarts the cooldown at workVoiceCooldownTime.
        if (type == SfxType.Voice)
        {
            WorkVoiceCooldown = workVoiceCooldownTime;
        }
    }

    public void Stop(string clipName, SfxType type = SfxType.Sfx)
    {
        AudioSource source;
        // Only a source already made for that name on that channel is stopped; an unknown name
        // does nothing.
        if (clipName != null && Config(type).sourcesDict.TryGetValue(clipName, out source) && source != null)
        {
            source.Stop();
        }
    }

    private AudioSource SourceFor(AudioConfig config, string key, SfxType type)
    {
        AudioSource source;
        // A source whose GameObject was destroyed compares equal to null, so it gets replaced by a
        // new one.
        if (config.sourcesDict.TryGetValue(key, out source) && source != null)
        {
            return source;
        }
        // The object is named from the channel and the key, for example "Sfx_click".
        GameObject go = new GameObject(type + "_" + key);
        go.transform.SetParent(transform, false);
        source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        config.sourcesDict[key] = source;
        return source;
    }

    private AudioClip LoadClip(string clipName)
    {
        AudioClip clip;
        if (clips.TryGetValue(clipName, out clip) && clip != null)
        {
            return clip;
        }
        // The path is relative to a Resources folder: "Audio/" followed by the clip name.
        clip = Resources.Load<AudioClip>("Audio/" + clipName);
        if (clip == null)
        {
            // A name with no file gets a created one-sample clip. That clip is cached below, so
            // the missing file is looked up only once.
            clip = AudioClip.Create(clipName, 1, 1, 44100, false);
        }
        clips[clipName] = clip;
        return clip;
    }

    #endregion Play

    #region Volumes

    public void Mute(SfxType type)
    {
        Config(type).muted = true;
        RefreshSources();
    }

    public void Unmute(SfxType type)
    {
        Config(type).muted = false;
        RefreshSources();
    }

    public void MuteMaster()
    {
        MasterMuted = true;
        RefreshSources();
    }

    public void UnmuteMaster()
    {
        MasterMuted = false;
        RefreshSources();
    }

    /// <summary>
    /// A level of the options (0 to GConfig.maxMusicLevelShown).
    /// </summary>
    public void SetMasterVolume(int level)
    {
        // The level is also written to OConfig, so the options keep the level chosen here.
        OConfig.Instance.masterLevel = level;
        MasterVolume = LevelToVolume(level);
        RefreshSources();
    }

    public void SetGlobalVolume(int level, SfxType type)
    {
        // MAX_SFX_VOLUME is 1, so this is the level's fraction unchanged. Sources that already
        // exist keep their volume until they play again.
        Config(type).volume = LevelToVolume(level) * MAX_SFX_VOLUME;
        RefreshSources();
    }

    public static float LevelToVolume(int level)
    {
        // Divides by GConfig's maxMusicLevelShown, or by 10 when that is missing or not positive.
        // For example, level 7 of 10 gives 0.7, and levels outside the range clamp to 0 or 1.
        int max = GConfig.I != null && GConfig.I.maxMusicLevelShown > 0 ? GConfig.I.maxMusicLevelShown : 10;
        return Mathf.Clamp01((float)level / max);
    }

    private void RefreshSources()
    {
        // Only mute is refreshed here; volume changes wait for the next Play.
        foreach (var pair in configs)
        {
            foreach (var source in pair.Value.sourcesDict.Values)
            {
                if (source != null)
                {
                    source.mute = pair.Value.muted || MasterMuted;
                }
            }
        }
        // Music is handled outside these sources, so its mute is refreshed through the music
        // controller. This line needs Game.I to be set.
        Game.I.musicController.RefreshMute();
    }

    #endregion Volumes
}
