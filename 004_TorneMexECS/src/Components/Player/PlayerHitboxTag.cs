/*
 * Empty marker component with no fields, distinct from PlayerTag.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Player
{
    public struct PlayerHitboxTag : IComponentData { }
}
