/*
 * Small value structs for delivery tests: an area by origin and squared radius, a line by origin,
 * direction, length and squared half-width, and a from-to segment.
 */
using Unity.Mathematics;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    internal struct AoeHitData
    {
        public float3 Origin;
        public float RadiusSq;
    }

    public struct ChainSegmentDebug
    {
        public float3 From;
        public float3 To;
    }

    internal struct LineHitData
    {
        public float3 Origin;
        public float3 Direction;
        public float Length;
        public float HalfWidthSq;
    }
}
