// Stand-in for UnityEngine.Random: a seeded global generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new();

        /// <summary>
        /// The same seed gives other numbers than Unity's generator.
        /// </summary>
        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        // Max exclusive.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? s_Rng.Next(minInclusive, maxExclusive) : minInclusive;

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(s_Rng.NextDouble() * 2.0 * Math.PI);
                float radius = MathF.Sqrt((float)s_Rng.NextDouble());
                return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
            }
        }
    }
}
