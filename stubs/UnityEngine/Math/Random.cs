// Stand-in for UnityEngine's Random (engine stand-in; no Unity here).
namespace UnityEngine
{
    // Backed by System.Random; sequences differ from Unity's xorshift generator.
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();
        private static readonly object s_Lock = new object();

        private static double NextDouble()
        {
            lock (s_Lock)
            {
                return s_Rng.NextDouble();
            }
        }

        // Uniform in [0,1] (both ends inclusive in Unity; the 1 end is practically unreachable here).
        public static float value => (float)NextDouble();

        // Float range: min and max both inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)NextDouble();
        }

        // Int range: max exclusive; returns min when min == max; swapped bounds give (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            long span = (long)maxExclusive - minInclusive;
            long offset;
            lock (s_Lock)
            {
                offset = s_Rng.NextInt64(System.Math.Abs(span));
            }
            return span > 0 ? (int)(minInclusive + offset) : (int)(minInclusive - offset);
        }
    }
}
