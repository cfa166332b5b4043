// Stand-in for the game engine: Random, the shared pseudo-random source.
// Range(int, int) excludes the maximum; Range(float, float) and value include both ends.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object sync = new object();
        private static System.Random rng = new System.Random();

        // A float in [0, 1], both ends included (24 bits of resolution, like a float mantissa).
        public static float value
        {
            get
            {
                lock (sync) return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
            }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (sync)
            {
                if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
                // Reversed bounds: a value in (max, min].
                return maxExclusive + 1 + rng.Next(0, minInclusive - maxExclusive);
            }
        }

    }
}
