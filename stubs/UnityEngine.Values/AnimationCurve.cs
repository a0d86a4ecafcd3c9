// Stand-in for UnityEngine.AnimationCurve, Keyframe and WrapMode (Unity engine): a curve of keys evaluated by
// cubic Hermite interpolation between keys (using each key's tangents), with clamp/loop/ping-pong outside the keys.
// JSON shape: {"keys":[{"time":0,"value":0,"inTangent":0,"outTangent":0}, ...], "preWrapMode":8, "postWrapMode":8}
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    /// <summary>
    /// Unity's Keyframe also carries inWeight, outWeight and weightedMode, and has constructors
    /// taking (time, value) and (time, value, inTangent, outTangent). This stub has only the four
    /// fields, so keys are built through the setters and Evaluate never uses weighted tangents.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public struct Keyframe
    {
        [SerializeField] [JsonProperty("time")] private float m_Time;
        [SerializeField] [JsonProperty("value")] private float m_Value;
        [SerializeField] [JsonProperty("inTangent")] private float m_InTangent;
        [SerializeField] [JsonProperty("outTangent")] private float m_OutTangent;

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>
    /// This stub lacks members that Unity's curve offers, such as length, the indexer, AddKey,
    /// MoveKey, RemoveKey and the static Linear, EaseInOut and Constant builders.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] [JsonProperty("keys", ObjectCreationHandling = ObjectCreationHandling.Replace)] private List<Keyframe> m_Keys = new List<Keyframe>();
        [SerializeField] [JsonProperty("preWrapMode")] private WrapMode m_PreWrapMode = WrapMode.ClampForever;
        [SerializeField] [JsonProperty("postWrapMode")] private WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// Copy of the keys, sorted by time; assigning replaces them all.
        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                SortKeys();
            }
        }

        public WrapMode preWrapMode { get => m_PreWrapMode; set => m_PreWrapMode = value; }
        public WrapMode postWrapMode { get => m_PostWrapMode; set => m_PostWrapMode = value; }

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (m_Keys == null) m_Keys = new List<Keyframe>();
            SortKeys();
        }

        private void SortKeys()
        {
            // Stable by time.
            var sorted = new List<Keyframe>(m_Keys);
            sorted.Sort((a, b) => a.time.CompareTo(b.time));
            m_Keys = sorted;
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Keys[0].value;

            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[n - 1];
            float start = first.time;
            float end = last.time;
            float span = end - start;

            if (time < start)
            {
                time = Wrap(time, start, span, m_PreWrapMode);
            }
            else if (time > end)
            {
                time = Wrap(time, start, span, m_PostWrapMode);
            }

            if (time <= start) return first.value;
            if (time >= end) return last.value;

            for (int i = 0; i < n - 1; i++)
            {
                Keyframe k0 = m_Keys[i];
                Keyframe k1 = m_Keys[i + 1];
                if (time >= k0.time && time <= k1.time)
                {
                    return Interpolate(k0, k1, time);
                }
            }
            return last.value;
        }

        private static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop:
                    return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong:
                    return start + Mathf.PingPong(time - start, span);
                default:
                    return Mathf.Clamp(time, start, start + span);
            }
        }

        private static float Interpolate(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * k0.value + h10 * m0 + h01 * k1.value + h11 * m1;
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Keys.Count != other.m_Keys.Count || m_PreWrapMode != other.m_PreWrapMode || m_PostWrapMode != other.m_PostWrapMode) return false;
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
            }
            return true;
        }

        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => m_Keys.Count.GetHashCode();
    }
}
