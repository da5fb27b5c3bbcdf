// Stand-in for Unity.Mathematics (Unity's SIMD maths library): the math.* functions, in plain float arithmetic.
#pragma warning disable CS8981 // Unity.Mathematics names its types in lower case
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = MathF.PI;

        public static float cos(float x) => MathF.Cos(x);
        public static float sin(float x) => MathF.Sin(x);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float floor(float x) => MathF.Floor(x);
        /// <summary>
        /// Both min and max here return b when b is NaN, whereas Unity.Mathematics returns a.
        /// </summary>
        public static float min(float a, float b) => a < b ? a : b;
        public static float max(float a, float b) => a > b ? a : b;
        public static float saturate(float x) => x < 0f ? 0f : x > 1f ? 1f : x;

        public static float dot(float3 a, float3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float lengthsq(float3 v) => dot(v, v);
        public static float length(float2 v) => MathF.Sqrt(v.x * v.x + v.y * v.y);
        public static float length(float3 v) => MathF.Sqrt(dot(v, v));
        public static float distancesq(float3 a, float3 b) => lengthsq(b - a);

        public static float3 cross(float3 a, float3 b) =>
            new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        /// <summary>v / |v|, or defaultValue when v is too short (or not finite) to normalise.</summary>
        public static float3 normalizesafe(float3 v, float3 defaultValue = default)
        {
            float lsq = dot(v, v);
            // An infinite squared length gives defaultValue here; Unity.Mathematics only checks
            // that it exceeds the smallest normal float.
            return lsq > 1.17549435e-38f && !float.IsInfinity(lsq) ? v * (1f / MathF.Sqrt(lsq)) : defaultValue;
        }

        public static float3 up() => new(0f, 1f, 0f);

        /// <summary>Hamilton product: the rotation b followed by a.</summary>
        public static quaternion mul(quaternion a, quaternion b)
        {
            float4 p = a.value, q = b.value;
            return new quaternion(
                p.w * q.x + p.x * q.w + p.y * q.z - p.z * q.y,
                p.w * q.y - p.x * q.z + p.y * q.w + p.z * q.x,
                p.w * q.z + p.x * q.y - p.y * q.x + p.z * q.w,
                p.w * q.w - p.x * q.x - p.y * q.y - p.z * q.z);
        }

        public static float3 rotate(quaternion q, float3 v)
        {
            float3 u = q.value.xyz;
            float3 t = cross(u, v) * 2f;
            return v + t * q.value.w + cross(u, t);
        }

        /// <summary>A well-mixed 32-bit hash of both components.</summary>
        public static uint hash(int2 v)
        {
            // The constants and mixing differ from Unity.Mathematics, so results do not match its
            // math.hash.
            uint h = unchecked((uint)v.x * 0x9E3779B1u) ^ unchecked((uint)v.y * 0x85EBCA77u);
            h ^= h >> 15; h = unchecked(h * 0x2C1B3C6Du);
            h ^= h >> 12; h = unchecked(h * 0x297A2D39u);
            h ^= h >> 15;
            return h;
        }
    }
}
