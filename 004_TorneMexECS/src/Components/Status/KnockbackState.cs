/*
 * Holds a knockback status with a direction and speed stored beside a remaining duration, which
 * the IStatusState accessors read and write.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Status
{
    public struct KnockbackState : IComponentData, IStatusState
    {
        public float3 Direction;
        public float Speed;

        public float RemainingDuration;

        public float GetRemaining() => RemainingDuration;
        public void SetRemaining(float value) => RemainingDuration = value;
    }
}
