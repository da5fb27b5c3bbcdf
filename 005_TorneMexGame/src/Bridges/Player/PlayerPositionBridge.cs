/*
 * Gives other code the player's position from the ECS world. If there is no default world or no
 * PlayerPositionData entity, it returns the caller's fallback instead. The query is cached per
 * world and rebuilt when the default world instance changes.
 */
using TorneMex.Cards.Spell.Logic;
using TorneMex.ECS.Components.Player;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace TorneMex.Game.Bridges.Player
{
    /// <summary>
    /// Reads the player position that PlayerPositionPublishSystem writes to the PlayerPositionData
    /// singleton.
    /// </summary>
    public sealed class PlayerPositionBridge : MonoBehaviour, IPlayerPositionProvider
    {
        private World _world;
        private EntityQuery _query;

        public float3 GetPosition(float3 fallback)
        {
            World world = World.DefaultGameObjectInjectionWorld;
            if (world == null) return fallback;

            // When the default world is replaced, the cached query belongs to the old
            // EntityManager, so a new one is built.
            if (world != _world)
            {
                _world = world;
                _query = world.EntityManager.CreateEntityQuery(ComponentType.ReadOnly<PlayerPositionData>());
            }

            if (_query.IsEmpty) return fallback;
            return world.EntityManager.GetComponentData<PlayerPositionData>(_query.GetSingletonEntity()).Value;
        }
    }
}
