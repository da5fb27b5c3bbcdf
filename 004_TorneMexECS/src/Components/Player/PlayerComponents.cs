/*
 * Player data in ECS: a 2D move input and a world position. PlayerPositionBridge reads the
 * position as a singleton.
 */
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Player
{
    public struct PlayerInputData :IComponentData
    {
        public float2 Move;
    }

    public struct PlayerPositionData :IComponentData
    {
        public float3 Value;
    }
}
