using Unity.Entities;
using Unity.Burst;
using Unity.Transforms;
using Unity.Mathematics;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Spawning;

namespace TorneMex.ECS.Systems.Spawning
{
    /// <summary>
    /// Iterates all active wave entries every frame. For each entry whose
    /// [StartTime, EndTime] window contains ElapsedTime:
    ///   Continuous – accumulates spawns at SpawnRate according to Shape.
    ///   Horde      – fires HordeCount spawns once at StartTime, then idles.
    ///
    /// All spawn points are clamped by remaining MaxAlive.
    /// </summary>
    [BurstCompile]
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(SpawnTimerSystem))]
    public partial struct SpawnAccumulationSystem : ISystem
    {
        /// <summary>
        /// Counts every entity with EnemyTag; this is the live total checked against MaxAlive.
        /// </summary>
        private EntityQuery _aliveQuery;

        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<SpawnTimerData>();
            state.RequireForUpdate<PlayerPositionData>();
            _aliveQuery = state.GetEntityQuery(ComponentType.ReadOnly<EnemyTag>());
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            ref var timer        = ref SystemAPI.GetSingletonRW<SpawnTimerData>().ValueRW;
            var playerPos        =  SystemAPI.GetSingleton<PlayerPositionData>().Value;
            // Counted once per frame and then advanced locally as spawns are queued, so later
            // entries see the earlier entries' spawns against the cap.
            int aliveCount       =  _aliveQuery.CalculateEntityCount();
            float dt             =  state.WorldUnmanaged.Time.DeltaTime;

            var requests  = SystemAPI.GetSingletonBuffer<PendingSpawn>();
            var states    = SystemAPI.GetSingletonBuffer<SpawnEntryState>();

            // Burst-compatible RNG seeded from data (never 0)
            var rng = new Random(timer.RngSeed != 0 ? timer.RngSeed : 1u);

            for (int w = 0; w < states.Length; w++)
            {
                var entry = states[w];

                // Inactive entries keep their accumulator and horde flag unchanged.
                if (!IsEntryActive(in entry, timer.ElapsedTime))
                    continue;

                aliveCount = entry.IsHorde
                    ? ProcessHordeEntry(ref entry, ref rng, requests, playerPos, in timer, aliveCount)
                    : ProcessContinuousEntry(ref entry, ref rng, requests, playerPos, in timer, aliveCount, dt);

                // The entry is a copy; writing it back stores the new accumulator or HordeFired
                // flag.
                states[w] = entry;
            }

            // Saving the advanced state makes the next frame draw fresh numbers instead of
            // repeating this frame's positions.
            timer.RngSeed = rng.state;
        }

        // ── Helpers ──────────────────────────────────────────────────

        /// <summary>
        /// Returns true when the entry should process this frame.
        /// EndTime == 0 means the entry never expires.
        /// </summary>
        private static bool IsEntryActive(in SpawnEntryState entry, float elapsedTime)
        {
            bool started = elapsedTime >= entry.StartTime;
            // EndTime is inclusive: at elapsedTime == EndTime the entry still runs.
            bool expired = entry.EndTime > 0f && elapsedTime > entry.EndTime;
            return started && !expired;
        }

        /// <summary>
        /// Fires all HordeCount spawns once (when HordeFired == false) then
        /// sets HordeFired = true so the entry is ignored on subsequent frames.
        /// Returns updated aliveCount.
        /// </summary>
        private static int ProcessHordeEntry(
            ref SpawnEntryState entry,
            ref Random rng,
            DynamicBuffer<PendingSpawn> requests,
            float3 playerPos,
            in SpawnTimerData timer,
            int aliveCount)
        {
            if (entry.HordeFired)
                return aliveCount;

            // If the cap is reached part way, the rest of the horde is dropped, not deferred,
            // because HordeFired is still set.
            for (int s = 0; s < entry.HordeCount && aliveCount < timer.MaxAlive; s++, aliveCount++)
                EmitPendingSpawn(requests, entry.DefinitionIndex, ref rng, playerPos, in timer);

            entry.HordeFired = true;
            return aliveCount;
        }

        /// <summary>
        /// Accumulates SpawnRate * dt each frame; emits one spawn per whole unit.
        /// Returns updated aliveCount.
        /// </summary>
        private static int ProcessContinuousEntry(
            ref SpawnEntryState entry,
            ref Random rng,
            DynamicBuffer<PendingSpawn> requests,
            float3 playerPos,
            in SpawnTimerData timer,
            int aliveCount,
            float dt)
        {
            // Fractional spawns carry over: at SpawnRate 3 and dt 0.1 the accumulator gains 0.3
            // per frame and emits one spawn about every fourth frame.
            entry.Accumulator += entry.SpawnRate * dt;

            // When capped, the accumulator keeps growing, so once enemies die a backlog can
            // release several spawns in one frame.
            while (entry.Accumulator >= 1f && aliveCount < timer.MaxAlive)
            {
                EmitPendingSpawn(requests, entry.DefinitionIndex, ref rng, playerPos, in timer);
                entry.Accumulator -= 1f;
                aliveCount++;
            }

            return aliveCount;
        }

        /// <summary>Picks the correct spawn position based on the current Shape and appends one PendingSpawn.</summary>
        private static void EmitPendingSpawn(
            DynamicBuffer<PendingSpawn> requests,
            int definitionIndex,
            ref Random rng,
            float3 playerPos,
            in SpawnTimerData timer)
        {
            // Shape is read from the shared timer, so every entry uses the same placement; any
            // value other than HorizontalBand falls back to the ring.
            float3 pos = timer.Shape == SpawnShape.HorizontalBand
                ? GetBandPosition(ref rng, playerPos, in timer)
                : GetRingPosition(ref rng, playerPos, timer.RingMinRadius, timer.RingMaxRadius);

            requests.Add(new PendingSpawn
            {
                DefinitionIndex = definitionIndex,
                Position        = pos,
            });
        }

        /// <summary>Random position on a flat circular ring around the center.</summary>
        private static float3 GetRingPosition(ref Random rng, float3 center, float minR, float maxR)
        {
            float angle  = rng.NextFloat(0f, 2f * math.PI);
            float radius = rng.NextFloat(minR, maxR);
            // Y is taken from the player centre; only X and Z are offset.
            return center + new float3(math.cos(angle) * radius, 0f, math.sin(angle) * radius);
        }

        /// <summary>
        /// Picks a position in a horizontal band to the left or right of the player.
        /// Side is randomly chosen each spawn; X offset and Z also randomised within bounds.
        /// </summary>
        private static float3 GetBandPosition(ref Random rng, float3 playerPos, in SpawnTimerData timer)
        {
            float side    = rng.NextBool() ? 1f : -1f;
            float xOffset = rng.NextFloat(timer.BandMinXOffset, timer.BandMaxXOffset);
            float z       = rng.NextFloat(timer.BandMinZ, timer.BandMaxZ);
            // Z is absolute, not relative to the player, and Y is forced to 0. With offsets 5..10
            // a spawn lands 5 to 10 units left or right of the player's X.
            return new float3(playerPos.x + side * xOffset, 0f, z);
        }
    }
}
