/*
 * Empty marker component with no fields, distinct from PlayerHitboxTag.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Player
{
    public struct PlayerTag : IComponentData { }
}
