/*
 * Checks what baking the game's authoring objects produces, entity by entity. EcsScene does the
 * baking; the single test reads components back through that scene's Get and Buffer helpers and
 * compares them with the constants the scene fed into its assets. At the end it bakes one extra
 * projectile object into the same world and inspects its physics collider.
 */
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Shared;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Components.Xp;
using TorneMex.Game.Authoring;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using Unity.Rendering;
using Unity.Transforms;
using UnityEngine;
using Xunit;

namespace TorneMex.Tests.ECS
{
    public class BakingTests
    {
        [Fact]
        public void EightBakersMakeTheSceneEntitiesAndPrefabs()
        {
            // Constructing the scene bakes everything, including the enemy and orb prefabs reached
            // through the registries.
            var s = new EcsScene();
            var em = s.Em;

            // Player: combat archetype with player values, a dynamic transform, no Prefab tag.
            Assert.True(em.HasComponent<PlayerTag>(s.Player) && em.HasComponent<PlayerHitboxTag>(s.Player));
            Assert.Equal(new HealthData { Current = 100f, Max = 100f }, s.Get<HealthData>(s.Player));
            Assert.Equal(TargetType.Player, s.Get<EntityTypeData>(s.Player).Value);
            Assert.Equal(5f, s.Get<MoveSpeedData>(s.Player).EffectiveSpeed);
            // These tags are enableable: they are baked onto the player but start disabled, and
            // the check would throw if one were missing.
            Assert.False(s.Dead(s.Player) || em.IsComponentEnabled<BurningTag>(s.Player) || em.IsComponentEnabled<KnockbackedTag>(s.Player));
            Assert.True(em.HasComponent<LocalTransform>(s.Player) && em.HasComponent<PhysicsMass>(s.Player) && em.HasComponent<AnimationStateData>(s.Player));
            // With no Prefab tag, default queries treat the player as a live entity.
            Assert.False(em.HasComponent<Prefab>(s.Player));

            // Enemy prefab, reached through the registry: a Prefab with its stats, separation and white tint.
            Assert.True(em.HasComponent<Prefab>(s.EnemyPrefab) && em.HasComponent<EnemyTag>(s.EnemyPrefab));
            // All three values come from the EcsScene constants set on the enemy stats asset.
            Assert.Equal(new EnemyStatsData { ContactDamage = 5f, AttackRange = 1.5f, AttackCooldown = 1f }, s.Get<EnemyStatsData>(s.EnemyPrefab));
            Assert.Equal(10f, s.Get<HealthData>(s.EnemyPrefab).Max);
            // IsActive comes from _separationEnabled, which the scene sets to true.
            Assert.True(s.Get<SeparationConfig>(s.EnemyPrefab).IsActive);
            Assert.Equal(EnemyAIState.Chase, s.Get<EnemyAIStateData>(s.EnemyPrefab).Value);
            Assert.Equal(EcsScene.EnemyId, s.Get<EnemyDefinitionId>(s.EnemyPrefab).Value.ToString());
            Assert.Equal(new float4(1f, 1f, 1f, 1f), s.Get<URPMaterialPropertyBaseColor>(s.EnemyPrefab).Value);
            // The scene reads EnemyPrefab from this same first registry entry, so this ties the id
            // to that prefab.
            Assert.Equal(EcsScene.EnemyId, s.Buffer<EnemyPrefabEntry>(s.EnemyRegistry)[0].EnemyId.ToString());

            // Game singleton: buffers, input/position and the grid (cell 2 -> inverse 0.5).
            Assert.True(em.HasComponent<PlayerInputData>(s.Singleton) && em.HasComponent<PlayerPositionData>(s.Singleton));
            // Buffer lengths cannot be negative, so a sum of 0 means all four buffers are empty.
            Assert.Equal(0, s.Buffer<EnemySpawnRequest>(s.Singleton).Length + s.Buffer<PendingEnemyDeathEvent>(s.Singleton).Length
                            + s.Buffer<PendingXpCollection>(s.Singleton).Length + s.Buffer<PendingPersistentAoeEnded>(s.Singleton).Length);
            // The default grid config gives cell size 2, so the inverse is 1 / 2 = 0.5, with a
            // capacity of 1024.
            Assert.Equal(new SeparationGridSingleton { InvCellSize = 0.5f, Capacity = 1024 }, s.Get<SeparationGridSingleton>(s.Singleton));

            // XP registry: the enemy's reward, the leveling config and the orb prefab.
            var reward = s.Buffer<XpRewardEntry>(s.XpRegistry)[0];
            Assert.Equal((EcsScene.EnemyId, EcsScene.EnemyXp), (reward.EnemyId.ToString(), reward.XpValue));
            var orbs = s.Get<XpOrbConfig>(s.XpRegistry);
            // These values come from the leveling config: magnet radius 3, collect radius 0.5,
            // magnet speed 10 and default reward 1.
            Assert.Equal((3f, 0.5f, 10f, 1), (orbs.MagnetRadius, orbs.CollectRadius, orbs.MagnetSpeed, orbs.DefaultXpReward));
            Assert.True(em.HasComponent<Prefab>(s.OrbPrefab) && em.HasComponent<XpOrbTag>(s.OrbPrefab) && em.HasComponent<XpOrbValue>(s.OrbPrefab));

            // Status tints, converted to linear space.
            var tint = s.Get<StatusTintConfig>(s.TintConfig);
            Assert.Equal(new float4(1f, 1f, 1f, 1f), tint.Base);
            // Only the green channel is compared, to five places. The expected value goes through
            // Color.linear, so the conversion is checked rather than the raw 0.55.
            Assert.Equal(new Color(1.4f, 0.55f, 0.2f).linear.g, tint.Burned.y, 5);

            // Projectile: an enemy projectile with a trigger sphere that belongs to layer 1 and meets layer 0.
            var go = new GameObject("Projectile");
            go.AddComponent<ProjectileAuthoring>().Set("_colliderRadius", 0.3f);
            // The object is baked into the scene's existing world; index 0 is its primary entity.
            var projectile = Baking.Bake(s.World, go)[0];
            Assert.True(em.HasComponent<ProjectileTag>(projectile) && em.HasComponent<EnemyProjectileTag>(projectile));
            // The first Value is the blob reference and the second dereferences it to the
            // collider.
            var collider = s.Get<PhysicsCollider>(projectile).Value.Value;
            Assert.Equal(0.3f, collider.Sphere.Radius);
            // The filters are bit masks: 2u is bit 1, meaning it belongs to layer 1, and 1u is bit
            // 0, meaning it collides with layer 0 only.
            Assert.Equal((2u, 1u), (collider.Filter.BelongsTo, collider.Filter.CollidesWith));
            // The sphere raises trigger events instead of taking part in a solid collision
            // response.
            Assert.Equal(CollisionResponsePolicy.RaiseTriggerEvents, collider.Material.CollisionResponse);
        }
    }
}
