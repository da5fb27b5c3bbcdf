/*
 * Spawns one XP orb for each enemy death recorded in the pending death buffer, at that enemy's
 * death position. It runs in the damage drain group after EnemyDeathDrainSystem. For each death,
 * the XP value is looked up by enemy id, falling back to the configured default. The orb prefab is
 * instantiated through the end-of-simulation command buffer, given the prefab's transform with its
 * position replaced and a random rotation about Z, and assigned its XP value. The death buffer is
 * only read here.
 */
using Unity.Entities;
using Unity.Burst;
using Unity.Collections;
using Unity.Transforms;
using Unity.Mathematics;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Xp;
using TorneMex.ECS.Systems.Enemy;

namespace TorneMex.ECS.Systems.Xp
{
    [BurstCompile]
    [UpdateInGroup(typeof(DamageBufferDrainSystemGroup))]
    [UpdateAfter(typeof(EnemyDeathDrainSystem))]
    public partial struct XpOrbSpawnSystem : ISystem
    {
        /// <summary>
        /// Kept on the system, so the sequence carries on across frames. It is seeded once with a
        /// fixed nonzero constant, so each run produces the same scatter sequence.
        /// </summary>
        private Random random;

        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<PendingEnemyDeathEvent>();
            state.RequireForUpdate<XpOrbConfig>();
            state.RequireForUpdate<XpRewardEntry>();
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
            random = new Random(0x6E624EBu);
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var config = SystemAPI.GetSingleton<XpOrbConfig>();
            var deaths = SystemAPI.GetSingletonBuffer<PendingEnemyDeathEvent>(true);
            var entries = SystemAPI.GetSingletonBuffer<XpRewardEntry>(true);

            // Returns early when there are no deaths, so no command buffer is created.
            if (deaths.Length == 0)
                return;

            var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
            var ecb = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged);

            // Read once per update, so every orb keeps the prefab's scale and base rotation.
            var prefabTransform = SystemAPI.GetComponent<LocalTransform>(config.OrbPrefab);

            for (int i = 0; i < deaths.Length; i++)
            {
                var death = deaths[i];
                int xpValue = ResolveXpValue(death.EnemyId, entries, config.DefaultXpReward);
                // A reward of zero or less means no orb is created for that death.
                if (xpValue <= 0)
                    continue;

                // The returned entity is a deferred placeholder. The SetComponent calls below
                // apply to the new orb when the buffer is played back.
                var orb = ecb.Instantiate(config.OrbPrefab);

                var posTransform = prefabTransform;
                posTransform.Position = death.Position;

                var randomScatter = quaternion.RotateZ(random.NextFloat(0f, math.PI * 2f));
                // The scatter is multiplied after the prefab rotation, so it turns the orb about
                // its own local Z axis. For example, an angle of π/2 gives a quarter turn from the
                // prefab's orientation.
                posTransform.Rotation = math.mul(prefabTransform.Rotation, randomScatter);

                ecb.SetComponent(orb, posTransform);
                ecb.SetComponent(orb, new XpOrbValue
                {
                    Value = xpValue
                });
            }
        }

        /// <summary>
        /// The reward entry's XP for this enemy id, or the default when no entry names it.
        /// </summary>
        private static int ResolveXpValue(FixedString64Bytes enemyId, DynamicBuffer<XpRewardEntry> entries, int defaultReward)
        {
            // The buffer is scanned in order and the first matching id wins. For example, with
            // entries [A:5, B:3, A:9], enemy A gets 5.
            for (int i = 0; i < entries.Length; i++)
            {
                if (entries[i].EnemyId.Equals(enemyId))
                    return entries[i].XpValue;
            }

            return defaultReward;
        }
    }
}
