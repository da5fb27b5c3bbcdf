// Stand-in for Unity.Mathematics (Unity's SIMD maths library): float4 and the float4x4 matrix (columns c0..c3).
using System;

namespace Unity.Mathematics
{
    public struct float4 : IEquatable<float4>
    {
        public float x, y, z, w;

        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public float4(float3 xyz, float w) : this(xyz.x, xyz.y, xyz.z, w) { }

        public float3 xyz => new(x, y, z);

        public static float4 operator *(float4 a, float4 b) => new(a.x * b.x, a.y * b.y, a.z * b.z, a.w * b.w);

        public bool Equals(float4 o) => x == o.x && y == o.y && z == o.z && w == o.w;
        public override bool Equals(object o) => o is float4 f && Equals(f);
        /// <summary>
        /// As with float3, HashCode.Combine makes this hash change between runs, unlike Unity's
        /// stable math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => $"float4({x}f, {y}f, {z}f, {w}f)";
    }

    public struct float4x4
    {
        public float4 c0, c1, c2, c3;

        public float4x4(float4 c0, float4 c1, float4 c2, float4 c3) { this.c0 = c0; this.c1 = c1; this.c2 = c2; this.c3 = c3; }

        /// <summary>Translation * rotation * scale, as a transform matrix.</summary>
        public static float4x4 TRS(float3 translation, quaternion rotation, float3 scale)
        {
            float3 ax = math.rotate(rotation, new float3(1, 0, 0)) * scale.x;
            float3 ay = math.rotate(rotation, new float3(0, 1, 0)) * scale.y;
            float3 az = math.rotate(rotation, new float3(0, 0, 1)) * scale.z;
            return new float4x4(new float4(ax, 0), new float4(ay, 0), new float4(az, 0), new float4(translation, 1));
        }
    }
}
