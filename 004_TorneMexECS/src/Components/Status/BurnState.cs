/*
 * Holds a burn status with damage per tick and tick interval, plus a remaining duration and a
 * time-since-last-tick timer, and exposes the duration through IStatusState.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Status
{
    public struct BurnState : IComponentData, IStatusState
    {
        public float DamagePerTick;
        public float TickInterval;

        public float RemainingDuration;
        public float TimeSinceLastTick;

        public float GetRemaining() => RemainingDuration;
        public void SetRemaining(float value) => RemainingDuration = value;
    }
}
