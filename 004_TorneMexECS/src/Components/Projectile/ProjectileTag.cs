/*
 * Empty marker component, distinct from EnemyProjectileTag and SpellProjectileTag.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Projectile
{
    public struct ProjectileTag : IComponentData { }
}
