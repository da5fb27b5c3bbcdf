/*
 * ECS component carrying one float, Speed01, for animation state.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Animation
{
    public struct AnimationStateData :IComponentData
    {
        public float Speed01;
    }
}
