/*
 * Each frame, these systems count down five timed status effects on living entities and switch off
 * a status tag once its time runs out. Type handles and queries are built once in OnCreate and
 * refreshed before each scheduling. Each scheduled job replaces state.Dependency with its own job
 * handle, so the five chunk jobs run one after another, all before BurnSystem and SlowSystem. Slow
 * gets its own job because, on expiry, it must also put the movement multiplier back to 1.
 */
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Status;
using Unity.Burst;
using Unity.Burst.Intrinsics;
using Unity.Collections;
using Unity.Entities;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateBefore(typeof(BurnSystem))]
    [UpdateBefore(typeof(SlowSystem))]
    [BurstCompile]
    public partial struct StatusTickSystem : ISystem
    {
        /// <summary>
        /// One handle bundle per status; the generic job reads and writes the timer only through
        /// the state's GetRemaining and SetRemaining.
        /// </summary>
        ExpiryJobHandles<BurningTag, BurnState> _burnHandles;
        ExpiryJobHandles<OiledTag, OiledState> _oiledHandles;
        ExpiryJobHandles<ElectrifiedTag, ElectrifiedState> _electrifiedHandles;
        ExpiryJobHandles<KnockbackedTag, KnockbackState> _knockbackHandles;
        /// <summary>
        /// Slow needs a separate bundle because its expiry also writes MoveSpeedData.
        /// </summary>
        SlowExpiryJobHandles _slowHandles;
        
        public void OnCreate(ref SystemState state)
        {
            _burnHandles = new ExpiryJobHandles<BurningTag, BurnState>(ref state);
            _oiledHandles = new ExpiryJobHandles<OiledTag, OiledState>(ref state);
            _electrifiedHandles = new ExpiryJobHandles<ElectrifiedTag, ElectrifiedState>(ref state);
            _knockbackHandles = new ExpiryJobHandles<KnockbackedTag, KnockbackState>(ref state);
            _slowHandles = new SlowExpiryJobHandles(ref state);
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // The delta is read once, so all five jobs subtract the same frame time.
            var deltaTime = state.WorldUnmanaged.Time.DeltaTime;

            // The jobs are chained through state.Dependency in this order, even when they touch
            // different components.
            _burnHandles.Schedule(ref state, deltaTime);
            _slowHandles.Schedule(ref state, deltaTime);
            _oiledHandles.Schedule(ref state, deltaTime);
            _electrifiedHandles.Schedule(ref state, deltaTime);
            _knockbackHandles.Schedule(ref state, deltaTime);
        }
    }
    
    struct ExpiryJobHandles<TTag, TState>
        where TTag : unmanaged, IComponentData, IEnableableComponent
        where TState : unmanaged, IStatusState
    {
        ComponentTypeHandle<TTag> _tagHandle;
        ComponentTypeHandle<TState> _stateHandle;
        /// <summary>
        /// The tag is enableable, so WithAll matches only entities whose tag is enabled; entities
        /// with DeadTag enabled are skipped, and their timers stay frozen.
        /// </summary>
        readonly EntityQuery _query;

        public ExpiryJobHandles(ref SystemState state)
        {
            _tagHandle = state.GetComponentTypeHandle<TTag>();
            _stateHandle = state.GetComponentTypeHandle<TState>();
            _query = new EntityQueryBuilder(Allocator.Temp)
                .WithAll<TTag, TState>()
                .WithDisabled<DeadTag>()
                .Build(ref state);
        }
        
        public void Schedule(ref SystemState state, float deltaTime)
        {
            // Cached type handles must be updated each frame before use, or the job safety checks
            // reject them.
            _tagHandle.Update(ref state);
            _stateHandle.Update(ref state);
            
            state.Dependency = new ExpiryJob<TTag, TState>
            {
                DeltaTime = deltaTime,
                TagHandle = _tagHandle,
                StateHandle = _stateHandle
            }.ScheduleParallel(_query, state.Dependency);
        }
    }

    [BurstCompile]
    partial struct ExpiryJob<TTag, TState> : IJobChunk
        where TTag : unmanaged, IComponentData, IEnableableComponent
        where TState : unmanaged, IStatusState
    {
        public float DeltaTime;
        public ComponentTypeHandle<TTag> TagHandle;
        public ComponentTypeHandle<TState> StateHandle;
        
        public void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask)
        {
            var states = chunk.GetNativeArray(ref StateHandle);
            // With the enabled mask, the job can switch the tag off in place without a structural
            // change; from the next frame on, the entity no longer matches the query.
            var tags = chunk.GetEnabledMask(ref TagHandle);
            // When useEnabledMask is true, only entities that pass the query's enabled filters are
            // visited; otherwise all chunk.Count entities are visited.
            var enumerator = new ChunkEntityEnumerator(useEnabledMask, chunkEnabledMask, chunk.Count);

            while(enumerator.NextEntityIndex(out var i))
            {
                var state = states[i];
                // For example, 0.05 remaining minus a 0.1 delta stores -0.05, and the tag is then
                // disabled.
                var remaining = state.GetRemaining() - DeltaTime;
                state.SetRemaining(remaining);
                // states[i] returns a copy of the struct, so the changed timer must be written
                // back or the decrement is lost.
                states[i] = state;

                // Using <= makes a timer that lands exactly on zero expire in this frame.
                if (remaining <= 0f)
                {
                    tags[i] = false;
                }
            }
        }
    }

    struct SlowExpiryJobHandles
    {
        ComponentTypeHandle<SlowedTag> _tagHandle;
        ComponentTypeHandle<SlowState> _stateHandle;
        ComponentTypeHandle<MoveSpeedData> _speedHandle;
        readonly EntityQuery _query;

        public SlowExpiryJobHandles(ref SystemState state)
        {
            _tagHandle = state.GetComponentTypeHandle<SlowedTag>();
            _stateHandle = state.GetComponentTypeHandle<SlowState>();
            _speedHandle = state.GetComponentTypeHandle<MoveSpeedData>();
            _query = new EntityQueryBuilder(Allocator.Temp)
                .WithAll<SlowedTag, SlowState, MoveSpeedData>()
                .WithDisabled<DeadTag>()
                .Build(ref state);
        }
        
        public void Schedule(ref SystemState state, float deltaTime)
        {
            _tagHandle.Update(ref state);
            _stateHandle.Update(ref state);
            _speedHandle.Update(ref state);
            
            state.Dependency = new SlowExpiryJob
            {
                DeltaTime = deltaTime,
                TagHandle = _tagHandle,
                StateHandle = _stateHandle,
                SpeedHandle = _speedHandle
            }.ScheduleParallel(_query, state.Dependency);
        }
    }
    
    [BurstCompile]
    partial struct SlowExpiryJob : IJobChunk
    {
        public float DeltaTime;
        public ComponentTypeHandle<SlowedTag> TagHandle;
        public ComponentTypeHandle<SlowState> StateHandle;
        public ComponentTypeHandle<MoveSpeedData> SpeedHandle;
        
        public void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask)
        {
            var states = chunk.GetNativeArray(ref StateHandle);
            var moveSpeed = chunk.GetNativeArray(ref SpeedHandle);
            var tags = chunk.GetEnabledMask(ref TagHandle);
            var enumerator = new ChunkEntityEnumerator(useEnabledMask, chunkEnabledMask, chunk.Count);

            while(enumerator.NextEntityIndex(out var i))
            {
                var state = states[i];
                // The same countdown as the generic job, but done on SlowState's field directly.
                state.RemainingDuration -= DeltaTime;
                states[i] = state;

                if (state.RemainingDuration <= 0f)
                {
                    var speed = moveSpeed[i];
                    // Once the tag is off, SlowApplyJob no longer visits this entity, so without
                    // this reset it would stay at the last slowed multiplier.
                    speed.Multiplier = 1f;
                    moveSpeed[i] = speed;
                    tags[i] = false;
                }
            }
        }
    }
}
