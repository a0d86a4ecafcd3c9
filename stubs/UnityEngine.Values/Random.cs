// Stand-in for UnityEngine.Random (Unity engine): a seeded xorshift128 generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint x, y, z, w;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            // Spread the seed over the four words with a Knuth-style multiplier so no word is zero.
            x = (uint)seed;
            y = x * 1812433253u + 1u;
            z = y * 1812433253u + 1u;
            w = z * 1812433253u + 1u;
            // A few rounds so that nearby seeds give unrelated first values.
            for (int i = 0; i < 8; i++) NextUInt();
        }

        private static uint NextUInt()
        {
            uint t = x ^ (x << 11);
            x = y;
            y = z;
            z = w;
            w = w ^ (w >> 19) ^ t ^ (t >> 8);
            return w;
        }

        /// A float in [0, 1] (both ends included, as in Unity).
        public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

        /// A float in [minInclusive, maxInclusive].
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// An int in [minInclusive, maxExclusive); returns min when the range is empty. Swapped bounds work as Unity's do.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
            {
                uint span = (uint)(maxExclusive - minInclusive);
                return minInclusive + (int)(NextUInt() % span);
            }
            uint back = (uint)(minInclusive - maxExclusive);
            return minInclusive - (int)(NextUInt() % back);
        }
    }
}
