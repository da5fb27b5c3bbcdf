using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Projectile;
using TorneMex.Game.Authoring;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using UnityEngine;
using Xunit;

namespace TorneMex.Tests.ECS
{
    public class ProjectileTests
    {
        /// <summary>A projectile baked from ProjectileAuthoring (radius 0.3), fired as a spawner would set it.</summary>
        static Entity Fire(EcsScene s, float3 from, float3 direction, float speed, float lifetime, float damage)
        {
            var go = new GameObject("Projectile");
            go.AddComponent<ProjectileAuthoring>().Set("_colliderRadius", 0.3f);
            var e = Baking.Bake(s.World, go)[0];
            s.SetPos(e, from);
            s.Set(e, new ProjectileMovementData { Direction = direction, Speed = speed });
            s.Set(e, new ProjectileLifetimeData { Remaining = lifetime });
            s.Set(e, new ProjectileDamageData { Amount = damage });
            return e;
        }

        [Fact]
        public void ProjectilesFlyAndExpireOnTheirLastFrame()
        {
            var s = new EcsScene();
            var shot = Fire(s, new float3(20f, 0f, 0f), new float3(0f, 0f, 1f), 10f, 0.5f, 7f);
            s.Step(1, 0.25f);
            Assert.Equal(new float3(20f, 0f, 2.5f), s.Pos(shot));
            Assert.Equal(0.25f, s.Get<ProjectileLifetimeData>(shot).Remaining);

            // Lifetime reaches exactly zero: destroyed that frame.
            s.Step(1, 0.25f);
            Assert.False(s.Em.Exists(shot));
        }

        [Fact]
        public void EnemyProjectileTriggerOnThePlayerHitboxDealsDamageOnce()
        {
            var s = new EcsScene();
            // PlayerAuthoring bakes no PhysicsCollider (the player prefab's collider comes from Unity Physics'
            // own authoring); it is added here as that bake would, belonging to layer 0.
            var body = new PhysicsCollider { Value = Unity.Physics.SphereCollider.Create(
                new SphereGeometry { Radius = 0.5f }, new CollisionFilter { BelongsTo = 1u, CollidesWith = ~0u }, Unity.Physics.Material.Default) };
            s.Em.AddComponentData(s.Player, body);
            Entity Body(float3 at)
            {
                var e = s.Em.CreateEntity();
                s.Em.AddComponentData(e, Unity.Transforms.LocalTransform.FromPosition(at));
                s.Em.AddComponentData(e, body);
                return e;
            }
            // A second hitbox of the player where the shot lands: one projectile still hits once.
            s.Em.AddComponentData(Body(float3.zero), new TorneMex.ECS.Components.Player.PlayerHitboxTag());
            var shot = Fire(s, new float3(2f, 0f, 0f), new float3(-1f, 0f, 0f), 4f, 10f, 7f);
            // A projectile inside some other body on layer 0 (not the player hitbox) is not a hit.
            var other = Fire(s, new float3(20f, 0f, 0f), float3.zero, 0f, 10f, 7f);
            Body(new float3(20.2f, 0f, 0f));
            s.Step(2, 0.25f);
            Assert.True(s.Em.Exists(shot));
            Assert.Equal(100f, s.Get<HealthData>(s.Player).Current);

            // Physics runs first in the frame: the overlap at x = 0 is reported, damage drained the same frame.
            s.Step(1, 0.25f);
            Assert.False(s.Em.Exists(shot));
            Assert.Equal(93f, s.Get<HealthData>(s.Player).Current);
            s.Step(1, 0.25f);
            Assert.Equal(93f, s.Get<HealthData>(s.Player).Current);
            Assert.True(s.Em.Exists(other));
        }
    }
}
