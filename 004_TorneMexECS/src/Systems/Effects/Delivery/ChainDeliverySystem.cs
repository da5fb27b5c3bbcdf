/*
 * Turns chain delivery request entities into one parallel ChainJob per update. It collects and
 * destroys the requests through the end-of-simulation command buffer, copies the entities and
 * positions of enemies whose DeadTag is disabled, and schedules one job index per request. It also
 * owns the chain audio queue's lifetime. When debug drawing is on, it moves chain segments queued
 * earlier into the debug stream's pending list before scheduling new ones.
 */
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Systems.Effects.Utils;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [BurstCompile]
    public partial struct ChainDeliverySystem : ISystem
    {
        private EntityQuery _requestQuery;
        private EntityQuery _enemyQuery;

        public void OnCreate(ref SystemState state)
        {
            _requestQuery = new EntityQueryBuilder(Allocator.Temp).WithAll<ChainDeliveryRequest>().Build(ref state);
            _enemyQuery = new EntityQueryBuilder(Allocator.Temp)
                .WithAll<EnemyTag, LocalTransform>().WithDisabled<DeadTag>().Build(ref state);
            // GetSingleton in OnUpdate needs the command buffer singleton, so the system does not
            // update until it exists.
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
            DeliveryDebugStream.Ensure();
            ChainAudioStream.Ensure();
        }

        public void OnDestroy(ref SystemState state)
        {
            ChainAudioStream.Dispose();
        }

        public void OnUpdate(ref SystemState state)
        {
            // Recreates the queue if it was disposed or reset after OnCreate, so Writer below
            // wraps a created queue.
            ChainAudioStream.Ensure();

            // The flag is read once so that the drain and the job's EmitDebugSegments agree for
            // this update.
            bool emitDebug = DeliveryDebugStream.IsEnabled;
            if (emitDebug)
                DeliveryDebugStream.DrainChainSegments();

            // The early return comes after the drain, so queued debug segments are still collected
            // in updates with no requests.
            if (_requestQuery.IsEmpty) return;

            var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
            var ecb = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged);
            var requests = DeliveryUtility.CollectAndDestroy<ChainDeliveryRequest>(_requestQuery, ecb);
            // Both arrays come from the same query, so index i in each refers to the same enemy,
            // which ChainJob relies on.
            var enemyEntities = _enemyQuery.ToEntityArray(Allocator.TempJob);
            var enemyTransforms = _enemyQuery.ToComponentDataArray<LocalTransform>(Allocator.TempJob);

            // Each request is its own batch, and the request index becomes the command buffer sort
            // key inside the job.
            state.Dependency = new ChainJob
            {
                Requests = requests,
                EnemyEntities = enemyEntities,
                EnemyTransforms = enemyTransforms,
                Ecb = ecb.AsParallelWriter(),
                DebugSegments = DeliveryDebugStream.ChainWriter(),
                EmitDebugSegments = emitDebug,
                Bounces = ChainAudioStream.Writer()
            }.Schedule(requests.Length, 1, state.Dependency);

            // Disposal is chained on the job handle; freeing the arrays now would release memory
            // the job still reads.
            requests.Dispose(state.Dependency);
            enemyEntities.Dispose(state.Dependency);
            enemyTransforms.Dispose(state.Dependency);
        }
    }
}
