/*
 * Tests enemy spawning, from a spawn profile through to live entities. StartSpawning hands a
 * SpawnProfileSO to a SpawnSystemInitializer and runs one zero-length frame. After that, a
 * singleton with SpawnTimerData holds the per-entry SpawnEntryState and the PendingSpawn buffer
 * the tests read. A separate path pushes EnemySpawnRequest entries onto the game singleton and
 * checks the enemies instantiated from them. The last test follows the warmup instance, which
 * LiveEnemies leaves out.
 */
using System.Collections.Generic;
using System.Linq;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Spawning;
using TorneMex.Game.Spawning;
using TorneMex.Game.Spawning.Data;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;

namespace TorneMex.Tests.ECS
{
    public class WaveTests
    {
        /// <summary>The scene's SpawnSystemInitializer with a profile, started on the first frame.</summary>
        static Entity StartSpawning(EcsScene s, int maxAlive, SpawnShapeConfig shape, params SpawnEntry[] entries)
        {
            // The profile carries the entries in order, the alive cap and the spawn shape.
            var profile = ScriptableObject.CreateInstance<SpawnProfileSO>()
                .Set("_entries", entries.ToList()).Set("_maxAliveEnemies", maxAlive).Set("_shapeConfig", shape);
            new GameObject("Spawner").AddComponent<SpawnSystemInitializer>().Set("_profile", profile);
            // The start frame has zero length, so it creates the timer without adding any elapsed
            // time.
            s.Step(1, 0f);
            // GetSingletonEntity throws unless exactly one entity has SpawnTimerData.
            return s.Em.CreateEntityQuery(typeof(SpawnTimerData)).GetSingletonEntity();
        }

        static List<Entity> LiveEnemies(EcsScene s) =>
            s.With<EnemyTag>().Where(e => !s.Em.HasComponent<WarmupEnemyTag>(e)).ToList();

        [Fact]
        public void TimerAndAccumulationFillPendingSpawnOnTheRingWithAHorde()
        {
            var s = new EcsScene();
            // The player is moved off the origin, so the ring check shows spawns are centred on
            // the player.
            s.SetPos(s.Player, new float3(10f, 0f, 4f));
            // Entry 0 streams at 4 per second. Entry 1 is a horde of 3 whose window opens and
            // closes at 0.5 s.
            var timer = StartSpawning(s, 100, new SpawnShapeConfig { Shape = SpawnShape.Ring, RingMinRadius = 5f, RingMaxRadius = 8f },
                new SpawnEntry { SpawnRate = 4f },
                new SpawnEntry { StartTime = 0.5f, EndTime = 0.5f, IsHorde = true, HordeCount = 3 });
            s.Step(4, 0.25f);

            // One continuous spawn per 0.25 s frame at rate 4, plus the horde once at t = 0.5 (EndTime inclusive).
            Assert.Equal(1f, s.Get<SpawnTimerData>(timer).ElapsedTime, 5);
            var pending = s.Items<PendingSpawn>(timer);
            // DefinitionIndex follows the entry's position in the profile. 4 per second × 0.25 s
            // gives one spawn per frame, so 4 frames make 4.
            Assert.Equal(4, pending.Count(p => p.DefinitionIndex == 0));
            Assert.Equal(3, pending.Count(p => p.DefinitionIndex == 1));
            foreach (var p in pending)
            {
                float r = math.length(p.Position - new float3(10f, 0f, 4f));
                // Each distance from the player must fall between the ring's radii of 5 and 8,
                // allowing 1e-3 for float error.
                Assert.InRange(r, 5f - 1e-3f, 8f + 1e-3f);
            }
            // All 4 + 3 = 7 positions are distinct, so each spawn gets its own point.
            Assert.Equal(7, pending.Select(p => p.Position).Distinct().Count());
        }

        [Fact]
        public void BandSpawnsLandBesideThePlayerInsideTheZRange()
        {
            var s = new EcsScene();
            // The player stands at y 2, yet every band spawn lands at y 0.
            s.SetPos(s.Player, new float3(3f, 2f, 50f));
            var timer = StartSpawning(s, 100,
                new SpawnShapeConfig { Shape = SpawnShape.HorizontalBand, BandMinXOffset = 5f, BandMaxXOffset = 10f, BandMinZ = -2f, BandMaxZ = 2f },
                new SpawnEntry { IsHorde = true, HordeCount = 40 });
            s.Step(1, 0.1f);

            var pending = s.Items<PendingSpawn>(timer);
            Assert.Equal(40, pending.Length);
            foreach (var p in pending)
            {
                // The x offset from the player, measured either way, falls between 5 and 10.
                Assert.InRange(System.Math.Abs(p.Position.x - 3f), 5f - 1e-3f, 10f + 1e-3f);
                Assert.InRange(p.Position.z, -2f, 2f);
                Assert.Equal(0f, p.Position.y);
            }
            // Both checks together require spawns on both sides of the player, not just one.
            Assert.Contains(pending, p => p.Position.x > 3f);
            Assert.Contains(pending, p => p.Position.x < 3f);
        }

        [Fact]
        public void MaxAliveCapsHordesAndHoldsBackTheContinuousBacklog()
        {
            var s = new EcsScene();
            // After four frames the warmup instance no longer counts against the cap.
            s.Step(4);  // the warmup instance is gone
            var alive = new List<Entity> { s.SpawnEnemy(new float3(30f, 0f, 0f)), s.SpawnEnemy(new float3(-30f, 0f, 0f)) };
            // The profile lists the horde first and the stream second, so the horde is processed
            // first in each frame.
            var timer = StartSpawning(s, 3, new SpawnShapeConfig { RingMinRadius = 5f, RingMaxRadius = 6f },
                new SpawnEntry { IsHorde = true, HordeCount = 5 },
                new SpawnEntry { SpawnRate = 4f });
            s.Step(1, 0.25f);

            // Two alive and a cap of three: one horde spawn, the rest of the horde dropped, and the stream
            // (processed after it in the same frame) held back.
            var pending = s.Buffer<PendingSpawn>(timer);
            // The cap is 3 and 2 enemies are alive, so only one horde spawn fits.
            Assert.Equal(1, pending.Length);
            Assert.Equal(0, pending[0].DefinitionIndex);
            // The horde is marked as fired although 4 of its 5 spawns were dropped, so they are
            // not retried.
            Assert.True(s.Buffer<SpawnEntryState>(timer)[0].HordeFired);

            // At the cap the stream's accumulator keeps growing; nothing comes out.
            alive.Add(s.SpawnEnemy(new float3(0f, 0f, 30f)));
            s.Step(2, 0.25f);
            Assert.Equal(1, s.Buffer<PendingSpawn>(timer).Length);
            // The accumulator gains 4 × 0.25 = 1 per frame. Over three frames at the cap, nothing
            // is taken out, so it reaches 3.
            Assert.Equal(3f, s.Buffer<SpawnEntryState>(timer)[1].Accumulator, 4);

            // Two die and leave: the backlog comes out in one frame, but only up to the cap.
            s.Em.DestroyEntity(alive[0]);
            s.Em.DestroyEntity(alive[1]);
            // Two of the three live enemies are now gone.
            s.Step(1, 0.25f);
            Assert.Equal(2, s.Items<PendingSpawn>(timer).Count(p => p.DefinitionIndex == 1));
            // The accumulator reaches 3 + 1 = 4 this frame; two spawns come out, leaving 4 - 2 =
            // 2.
            Assert.Equal(2f, s.Buffer<SpawnEntryState>(timer)[1].Accumulator, 4);
        }

        [Fact]
        public void SpawnRequestsBecomeScaledEnemiesWithACompanionAttach()
        {
            var s = new EcsScene();
            // Requests are added straight to the game singleton's buffer, bypassing the spawn
            // profile.
            var requests = s.Buffer<EnemySpawnRequest>(s.Singleton);
            requests.Add(new EnemySpawnRequest { EnemyId = EcsScene.EnemyId, Position = new float3(4f, 0f, 9f), HealthScale = 1.5f, SpeedScale = 2f, DamageScale = 3f, IsHighVariant = 1 });
            requests.Add(new EnemySpawnRequest { EnemyId = EcsScene.EnemyId, Position = new float3(-9f, 0f, 9f), HealthScale = 1f, SpeedScale = 1f, DamageScale = 1f });
            requests.Add(new EnemySpawnRequest { EnemyId = "ghost", Position = float3.zero, HealthScale = 1f, SpeedScale = 1f, DamageScale = 1f });
            // A zero-length frame processes the requests without moving the new enemies, so their
            // positions can be compared exactly.
            s.Step(1, 0f);

            // Unknown ids are dropped; every request is consumed once.
            Assert.Equal(0, s.Buffer<EnemySpawnRequest>(s.Singleton).Length);
            // Sorting by x puts the scaled enemy at x 4 before the plain one at x -9.
            var enemies = LiveEnemies(s).OrderByDescending(e => s.Pos(e).x).ToList();
            Assert.Equal(2, enemies.Count);
            var (tough, plain) = (enemies[0], enemies[1]);

            Assert.Equal(new float3(4f, 0f, 9f), s.Pos(tough));
            // LocalToWorld already matches the position in the spawn frame.
            Assert.Equal(new float3(4f, 0f, 9f), s.Get<LocalToWorld>(tough).Position);
            // 10 × 1.5 = 15 health; the next checks give speed 2 × 2 = 4 and contact damage 5 × 3
            // = 15.
            Assert.Equal(new HealthData { Current = 15f, Max = 15f }, s.Get<HealthData>(tough));
            Assert.Equal(4f, s.Get<MoveSpeedData>(tough).BaseSpeed);
            Assert.Equal(15f, s.Get<EnemyStatsData>(tough).ContactDamage);
            var attach = s.Get<PendingCompanionAttach>(tough);
            // The attach component is enabled on the spawned enemy and carries the request's id,
            // position and variant flag.
            Assert.True(s.Em.IsComponentEnabled<PendingCompanionAttach>(tough));
            Assert.Equal((EcsScene.EnemyId, new float3(4f, 0f, 9f), (byte)1), (attach.EnemyId.ToString(), attach.Position, attach.IsHighVariant));

            // Identity scales keep the baked stats; the prefab itself is untouched.
            Assert.Equal(10f, s.Get<HealthData>(plain).Max);
            Assert.Equal(5f, s.Get<EnemyStatsData>(plain).ContactDamage);
            // The plain enemy also has the attach data, with IsHighVariant 0.
            Assert.Equal(0, s.Get<PendingCompanionAttach>(plain).IsHighVariant);
            // The prefab keeps its baked 10, so the scaling changed only the instance.
            Assert.Equal(10f, s.Get<HealthData>(s.EnemyPrefab).Max);
        }

        [Fact]
        public void WarmupSpawnsEachPrefabOnceFarBelowAndClearsIt()
        {
            var s = new EcsScene();
            // After two frames the warmup instance exists.
            s.Step(2);
            var warm = s.With<WarmupEnemyTag>();
            Assert.Single(warm);
            // It is placed at y -10000, far below the play area.
            Assert.Equal(-10_000f, s.Pos(warm[0]).y);
            Assert.Equal(EcsScene.EnemyId, s.Get<EnemyDefinitionId>(warm[0]).Value.ToString());

            // Ten more frames are enough for the instance to be destroyed.
            s.Step(10);
            Assert.False(s.Em.Exists(warm[0]));
            // Afterwards no live entity with EnemyTag remains at all.
            Assert.Empty(s.With<EnemyTag>());
        }
    }
}
