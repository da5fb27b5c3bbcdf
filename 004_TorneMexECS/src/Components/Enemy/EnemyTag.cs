/*
 * Empty marker component; EnemySpawnBridge counts live enemies by querying it.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Enemy
{
    public struct EnemyTag : IComponentData { }
}
