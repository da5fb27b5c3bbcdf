/*
 * Owns the lifetime of the shared damage-number stream, opening it at creation and disposing it at
 * destruction, and each update schedules a parallel job that is given a read-only enemy lookup and
 * a writer for that stream.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Player;

namespace TorneMex.ECS.Systems.Health
{
    /// <summary>
    /// Drains PendingDamage buffers:
    ///   - Reduces HealthData.Current
    ///   - Writes a DamageNumberEvent to the stream if the target is an enemy
    /// </summary>
    [UpdateInGroup(typeof(DamageBufferDrainSystemGroup), OrderFirst = true)]
    public partial struct DamageBufferDrainSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // Runs before the first OnUpdate asks the stream for a writer.
            DamageNumberStream.Ensure();
        }

        public void OnDestroy(ref SystemState state)
        {
            DamageNumberStream.Dispose();
        }

        public void OnUpdate(ref SystemState state)
        {
            // Storing the returned handle in state.Dependency chains the job after earlier work.
            // It also lets later systems wait for it.
            state.Dependency = new DamageBufferDrainJob
            {
                EnemyLookup   = SystemAPI.GetComponentLookup<EnemyTag>(isReadOnly: true),
                DamageNumbers = DamageNumberStream.Writer()
            }.ScheduleParallel(state.Dependency);
        }
    }
}
