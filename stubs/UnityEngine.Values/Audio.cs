// Stand-in for UnityEngine.AudioClip, AudioSource and UnityEngine.Audio.AudioMixer/AudioMixerGroup (Unity engine):
// nothing sounds. A source remembers what it was told to play and counts as playing until Stop, or until its clip's
// length has passed in game time (a looping source plays until stopped).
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

        internal AudioClip()
        {
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            var clip = new AudioClip { samples = lengthSamples, channels = channels, frequency = frequency };
            clip.name = name;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public float spatialBlend { get; set; }

        public float time
        {
            get => playing ? Time.time - startTime : 0f;
            set => startTime = Time.time - value;
        }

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

        public void Play()
        {
            playing = clip != null;
            paused = false;
            startTime = Time.time;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            startTime += delay;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        internal AudioMixer()
        {
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}
