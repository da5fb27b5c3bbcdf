/*
 * EntityTypeData labels an entity with a TargetType. PhysicsLayers gives each category its own
 * bit, so masks combine; for example, Player | Enemy is 5.
 */
using TorneMex.ECS.Components.Status;
using Unity.Entities;

namespace TorneMex.ECS.Components.Shared
{
    public struct EntityTypeData :IComponentData
    {
        public TargetType Value;
    }

    public static class PhysicsLayers
    {
        public const uint Player = 1u << 0;
        public const uint Projectile = 1u << 1;
        public const uint Enemy = 1u << 2;
    }
}
