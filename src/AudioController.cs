/*
 * VoiceDict names a dictionary from AudioID to AudioClipList; AudioConfig bundles a mute flag, a
 * volume starting at the SFX maximum, an equalization value and named AudioSources.
 */
using UnityEngine;
using System.Collections.Generic;
using Cat;
using UnityEngine.Audio;

public class VoiceDict: System.Collections.Generic.Dictionary<AudioID, AudioController.AudioClipList>
{
}

public class AudioConfig
{
    public bool muted = false;
    public float volume = AudioController.MAX_SFX_VOLUME;
    public float Equalization;
    public Dictionary<string, AudioSource> sourcesDict = new Dictionary<string, AudioSource>();

    public AudioConfig(float equalization)
    {
        this.Equalization = equalization;
    }
}
