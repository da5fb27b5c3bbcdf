/*
 * Creates the spawn singleton entity from the serialized spawn profile when the scene starts, and
 * destroys it when this component is destroyed. The entity carries the timer and spawn-area
 * settings, one state element per profile entry, and the buffer that pending spawn requests are
 * written to. Definitions holds each entry's enemy asset at the index stored as that entry's
 * DefinitionIndex. That shared index is how the spawn bridge maps a request back to an asset.
 */
using TorneMex.ECS.Components.Spawning;
using TorneMex.Game.Enemies.Data;
using TorneMex.Game.Spawning.Data;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.Game.Spawning {
    public sealed class SpawnSystemInitializer : MonoBehaviour {
        [SerializeField] private SpawnProfileSO _profile;

        private Entity _singleton;
        public EnemyDefinitionSO[] Definitions { get; private set; }

        public TimeScalingCurveSO ScalingCurve => _profile.ScalingCurve;
        public ScalingParams? BaseScaling => _profile.BaseScaling;

        private void Start() {
            var entries = _profile.Entries;
            Definitions = new EnemyDefinitionSO[entries.Count];

            var em = World.DefaultGameObjectInjectionWorld.EntityManager;
            var archetype = em.CreateArchetype(
                ComponentType.ReadWrite<SpawnTimerData>(),
                ComponentType.ReadWrite<SpawnEntryState>(),
                ComponentType.ReadWrite<PendingSpawn>());

            // The entity and all its data are recorded in a command buffer and played back in one
            // step, so they are fully set when the query below runs.
            var ecb = new EntityCommandBuffer(Allocator.Temp);
            var entity = ecb.CreateEntity(archetype);

            var shape = _profile.ResolvedShapeConfig;
            // Unity's integer Random.Range excludes its maximum, so the seed lies between 1 and
            // int.MaxValue - 1 and is never zero.
            ecb.SetComponent(entity, new SpawnTimerData {
                ElapsedTime = 0f,
                MaxAlive = _profile.MaxAliveEnemies,
                RngSeed = (uint)Random.Range(1, int.MaxValue),
                Shape = shape.Shape,
                RingMinRadius = shape.RingMinRadius,
                RingMaxRadius = shape.RingMaxRadius,
                BandMinXOffset = shape.BandMinXOffset,
                BandMaxXOffset = shape.BandMaxXOffset,
                BandMinZ = shape.BandMinZ,
                BandMaxZ = shape.BandMaxZ
            });

            var buffer = ecb.SetBuffer<SpawnEntryState>(entity);
            for (var i = 0; i < entries.Count; i++) {
                var entry = entries[i];
                // Definitions and the state buffer share index i, which ties each spawn entry to
                // its enemy asset.
                Definitions[i] = entry.Enemy;
                buffer.Add(new SpawnEntryState {
                    DefinitionIndex = i,
                    StartTime = entry.StartTime,
                    EndTime = entry.EndTime,
                    SpawnRate = entry.SpawnRate,
                    Accumulator = 0f,
                    IsHorde = entry.IsHorde,
                    HordeCount = entry.HordeCount,
                    HordeFired = false
                });
            }

            ecb.Playback(em);
            ecb.Dispose();

            // The entity returned by the command buffer is only a placeholder until playback, so
            // the real entity is looked up with a query.
            var query = em.CreateEntityQuery(ComponentType.ReadOnly<SpawnTimerData>());
            // GetSingletonEntity throws unless exactly one entity has SpawnTimerData, so a second
            // initializer in the same world fails here.
            _singleton = query.GetSingletonEntity();
            query.Dispose();
        }

        private void OnDestroy() {
            // The world may already be disposed at shutdown, so both the world and the entity are
            // checked before the entity is destroyed.
            if (World.DefaultGameObjectInjectionWorld is { IsCreated: true } world &&
                world.EntityManager.Exists(_singleton)) {
                world.EntityManager.DestroyEntity(_singleton);
            }
        }
    }
}
