/*
 * Health values plus damage and heal buffers on each entity. Each buffer keeps up to four entries
 * inline before its storage moves outside the chunk.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Health
{
    public struct HealthData :IComponentData
    {
        public float Current;
        public float Max;
    }

    [InternalBufferCapacity(4)]
    public struct PendingDamage : IBufferElementData
    {
        public float Amount;
    }

    [InternalBufferCapacity(4)]
    public struct PendingHeal : IBufferElementData
    {
        public float Amount;
    }
}
