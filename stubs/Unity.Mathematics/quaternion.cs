// Stand-in for Unity.Mathematics (Unity's SIMD maths library): quaternion (x, y, z, w in `value`).
#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case
using System;

namespace Unity.Mathematics
{
    public struct quaternion : IEquatable<quaternion>
    {
        public float4 value;

        public quaternion(float x, float y, float z, float w) { value = new float4(x, y, z, w); }

        /// <summary>The rotation held by a transform matrix (its scale divided out).</summary>
        public quaternion(float4x4 m)
        {
            // Columns are normalised first, so any scale is divided out; Unity.Mathematics assumes
            // an orthonormal matrix.
            this = FromBasis(math.normalizesafe(m.c0.xyz), math.normalizesafe(m.c1.xyz), math.normalizesafe(m.c2.xyz));
        }

        public static readonly quaternion identity = new(0f, 0f, 0f, 1f);

        public static quaternion RotateZ(float angle)
        {
            float h = angle * 0.5f;
            return new quaternion(0f, 0f, MathF.Sin(h), MathF.Cos(h));
        }

        /// <summary>Looks along forward with up as near as possible; identity when either is degenerate or they are parallel.</summary>
        public static quaternion LookRotationSafe(float3 forward, float3 up)
        {
            float fl = math.length(forward);
            float ul = math.length(up);
            if (!(fl > 1e-12f) || !(ul > 1e-12f) || float.IsInfinity(fl) || float.IsInfinity(ul)) return identity;
            float3 z = forward / fl;
            float3 x = math.cross(up / ul, z);
            float xl = math.length(x);
            // Unity.Mathematics falls back to identity only when a squared length is at most 1e-35
            // or reaches 1e35; here, near-parallel vectors whose normalised cross length is up to
            // 1e-6 already give identity.
            if (!(xl > 1e-6f)) return identity;
            x /= xl;
            return FromBasis(x, math.cross(z, x), z);
        }

        // Rotation matrix with columns x, y, z to a unit quaternion.
        private static quaternion FromBasis(float3 x, float3 y, float3 z)
        {
            float trace = x.x + y.y + z.z;
            float qx, qy, qz, qw;
            if (trace > 0f)
            {
                float s = MathF.Sqrt(trace + 1f) * 2f;
                qw = 0.25f * s; qx = (y.z - z.y) / s; qy = (z.x - x.z) / s; qz = (x.y - y.x) / s;
            }
            else if (x.x > y.y && x.x > z.z)
            {
                float s = MathF.Sqrt(1f + x.x - y.y - z.z) * 2f;
                qw = (y.z - z.y) / s; qx = 0.25f * s; qy = (y.x + x.y) / s; qz = (z.x + x.z) / s;
            }
            else if (y.y > z.z)
            {
                float s = MathF.Sqrt(1f + y.y - x.x - z.z) * 2f;
                qw = (z.x - x.z) / s; qx = (y.x + x.y) / s; qy = 0.25f * s; qz = (z.y + y.z) / s;
            }
            else
            {
                float s = MathF.Sqrt(1f + z.z - x.x - y.y) * 2f;
                qw = (x.y - y.x) / s; qx = (z.x + x.z) / s; qy = (z.y + y.z) / s; qz = 0.25f * s;
            }
            return new quaternion(qx, qy, qz, qw);
        }

        public static implicit operator quaternion(UnityEngine.Quaternion q) => new(q.x, q.y, q.z, q.w);
        public static implicit operator UnityEngine.Quaternion(quaternion q) => new(q.value.x, q.value.y, q.value.z, q.value.w);

        public bool Equals(quaternion o) => value.Equals(o.value);
        public override bool Equals(object o) => o is quaternion q && Equals(q);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => $"quaternion({value.x}f, {value.y}f, {value.z}f, {value.w}f)";
    }
}
