// Stand-in for UnityEngine.Random: a seeded global generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new();

        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        // [0, 1).
        public static float value => (float)s_Rng.NextDouble();

        // Max exclusive for ints; inclusive for floats.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? s_Rng.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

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
