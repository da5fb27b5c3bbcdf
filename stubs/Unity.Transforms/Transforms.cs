// Stand-in for Unity.Transforms (Unity's ECS transforms): LocalTransform, LocalToWorld, and the system that refreshes
// LocalToWorld from LocalTransform each frame (entities here have no parents, so local is world).
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    public struct LocalTransform : IComponentData
    {
        public float3 Position;
        public float Scale;
        public quaternion Rotation;

        public static LocalTransform FromPosition(float3 position) => FromPositionRotationScale(position, quaternion.identity, 1f);
        public static LocalTransform FromPositionRotationScale(float3 position, quaternion rotation, float scale)
            => new() { Position = position, Rotation = rotation, Scale = scale };
        public float4x4 ToMatrix() => float4x4.TRS(Position, Rotation, new float3(Scale));
    }

    public struct LocalToWorld : IComponentData
    {
        public float4x4 Value;
        public float3 Position => Value.c3.xyz;
        public quaternion Rotation => new(Value);
    }

    [UpdateInGroup(typeof(SimulationSystemGroup), OrderLast = true)]
    [UpdateBefore(typeof(EndSimulationEntityCommandBufferSystem))]
    public class TransformSystemGroup : ComponentSystemGroup { }

    [UpdateInGroup(typeof(TransformSystemGroup))]
    public struct LocalToWorldSystem : ISystem
    {
        public void OnUpdate(ref SystemState state)
        {
            // Any PostTransformMatrix is left out here; Unity's LocalToWorldSystem multiplies it
            // in after LocalTransform.
            foreach (var (local, world) in SystemAPI.Query<RefRO<LocalTransform>, RefRW<LocalToWorld>>())
                world.ValueRW.Value = local.ValueRO.ToMatrix();
        }
    }
}
