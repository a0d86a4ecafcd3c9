// Stand-in for UnityEngine.AudioClip, AudioSource, AudioListener and UnityEngine.Audio.AudioMixer/AudioMixerGroup/
// AudioMixerSnapshot (Unity engine): nothing sounds. A source remembers what it was told to play and counts as playing
// until Stop, or until its clip's length has passed in game time (a looping source plays until stopped).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public bool loadInBackground => false;

        internal AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            clip.name = name;
            return clip;
        }

        public bool LoadAudioData() => true;

        public bool UnloadAudioData() => true;
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float startTime;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        /// Not Unity API: the clips given to PlayOneShot, in order.
        public List<AudioClip> oneShots { get; } = new List<AudioClip>();

        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (loop || clip == null) return playing && clip != null;
                if (Time.time - startTime >= clip.length / Math.Max(0.01f, Math.Abs(pitch)))
                {
                    playing = false;
                }
                return playing;
            }
        }

        public float time
        {
            get => playing ? Time.time - startTime : 0f;
            set => startTime = Time.time - value;
        }

        public void Play()
        {
            playing = clip != null;
            paused = false;
            startTime = Time.time;
        }

        public void Play(ulong delay) => Play();

        public void PlayDelayed(float delay)
        {
            Play();
            startTime += delay;
        }

        public void PlayScheduled(double time) => Play();

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) oneShots.Add(clip);
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause() => paused = true;

        public void UnPause() => paused = false;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        internal AudioMixer()
        {
        }

        /// Sets an exposed parameter (every name counts as exposed here).
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);

        public bool ClearFloat(string name) => parameters.Remove(name);

        /// The group at this path ("Master", "Master/Music"...), made on first request.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = string.IsNullOrEmpty(subPath) ? "Master" : subPath;
            if (!groups.TryGetValue(key, out AudioMixerGroup group))
            {
                group = new AudioMixerGroup(this);
                group.name = key.Substring(key.LastIndexOf('/') + 1);
                groups[key] = group;
            }
            return new[] { group };
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            var snapshot = new AudioMixerSnapshot(this);
            snapshot.name = name;
            return snapshot;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; }

        internal AudioMixerGroup(AudioMixer mixer)
        {
            audioMixer = mixer;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; }

        internal AudioMixerSnapshot(AudioMixer mixer)
        {
            audioMixer = mixer;
        }

        public void TransitionTo(float timeToReach)
        {
        }
    }
}
