// Stand-in for Unity (UnityEngine.Random): a seedable generator.
namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random random = new();
        /// <summary>
        /// A seed starts a System.Random sequence, not the one Unity's own generator gives for that
        /// seed.
        /// </summary>
        public static void InitState(int seed) => random = new System.Random(seed);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }
}
