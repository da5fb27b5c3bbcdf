/*
 * Enableable marker, so its state flips without a structural change.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Health
{
    public struct DeadTag : IComponentData, IEnableableComponent { }
}
