/*
 * Empty marker component, distinct from ProjectileTag and EnemyProjectileTag.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Projectile
{
    public struct SpellProjectileTag : IComponentData { }
}
