/*
 * Holds per-entity separation settings, and IsActive is true only when the flag is set and both
 * Weight and Radius are above zero.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Enemy
{
    public struct SeparationConfig : IComponentData
    {
        public float Radius;
        public float Weight;
        public bool Enabled;

        public bool IsActive => Enabled && Weight > 0f && Radius > 0f;
    }
}
