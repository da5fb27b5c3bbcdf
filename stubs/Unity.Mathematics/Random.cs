// Stand-in for Unity.Mathematics.Random (Unity's small value-type generator): a 32-bit xorshift.
using System;

namespace Unity.Mathematics
{
    public struct Random
    {
        public uint state;

        public Random(uint seed)
        {
            if (seed == 0) throw new ArgumentException("Seed must be non-zero", nameof(seed));
            state = seed;
            Next();
        }

        private uint Next()
        {
            uint s = state;
            s ^= s << 13;
            s ^= s >> 17;
            s ^= s << 5;
            state = s;
            return s;
        }

        public bool NextBool() => (Next() >> 31) != 0;

        /// <summary>Uniform in [0, 1).</summary>
        public float NextFloat() => (Next() >> 8) * (1f / 16777216f);

        /// <summary>Uniform in [min, max).</summary>
        public float NextFloat(float min, float max) => min + NextFloat() * (max - min);
    }
}
