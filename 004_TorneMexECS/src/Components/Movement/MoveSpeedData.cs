/*
 * Holds a base speed and a multiplier; the effective speed is their product, so 4 × 1.5 gives 6.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Movement
{
    public struct MoveSpeedData : IComponentData
    {
        public float BaseSpeed;
        public float Multiplier;

        public float EffectiveSpeed => BaseSpeed * Multiplier;
    }
}
