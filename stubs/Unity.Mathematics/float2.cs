// Stand-in for Unity.Mathematics (Unity's SIMD maths library): float2 with plain float arithmetic.
using System;

namespace Unity.Mathematics
{
    public struct float2 : IEquatable<float2>
    {
        public float x, y;

        public float2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator float2(UnityEngine.Vector2 v) => new(v.x, v.y);

        public bool Equals(float2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is float2 f && Equals(f);
        /// <summary>
        /// Unity.Mathematics hashes with math.hash instead, so values differ.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"float2({x}f, {y}f)";
    }
}
