/*
 * Holds an oiled status whose only state is a remaining duration, read and written through the
 * IStatusState accessors.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Status
{
    public struct OiledState : IComponentData, IStatusState
    {
        public float RemainingDuration;

        public float GetRemaining() => RemainingDuration;
        public void SetRemaining(float value) => RemainingDuration = value;
    }
}
