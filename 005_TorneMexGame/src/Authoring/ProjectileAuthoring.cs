/*
 * Bakes an enemy projectile prefab with its tags, zero-initialized movement, lifetime and damage
 * data, and a kinematic trigger sphere. The sphere's radius is set in the inspector.
 */
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Shared;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Physics;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class ProjectileAuthoring : MonoBehaviour
	{
		/// <summary>
		/// The inspector clamps the radius to at least 0.01, so the sphere is never given zero size
		/// from the editor.
		/// </summary>
		[SerializeField, Min(0.01f)]
		private float _colliderRadius = 0.2f;

		private class Baking : Baker<ProjectileAuthoring>
		{
			public override void Bake(ProjectileAuthoring authoring)
			{
				Entity entity = GetEntity(TransformUsageFlags.Dynamic);

				// Tags
				AddComponent(entity, new ProjectileTag());
				AddComponent(entity, new EnemyProjectileTag());

				// Movement and lifecycle data (zero-initialized)
				AddComponent(entity, new ProjectileMovementData());
				AddComponent(entity, new ProjectileLifetimeData());
				AddComponent(entity, new ProjectileDamageData());

				// Physics: kinematic trigger sphere
				var filter = new CollisionFilter
				{
					BelongsTo = PhysicsLayers.Projectile,
					CollidesWith = PhysicsLayers.Player,
					GroupIndex = 0
				};

				// The filter places the sphere on the Projectile layer and pairs it only with
				// Player-layer bodies. RaiseTriggerEvents makes overlaps report trigger events
				// instead of a physical collision response.
				var material = Unity.Physics.Material.Default;
				material.CollisionResponse = CollisionResponsePolicy.RaiseTriggerEvents;

				var sphereGeo = new SphereGeometry
				{
					Center = float3.zero,
					Radius = authoring._colliderRadius
				};

				// Registered with the baker, which tracks and disposes the blob across rebakes.
				var collider = Unity.Physics.SphereCollider.Create(sphereGeo, filter, material);
				AddBlobAsset(ref collider, out _);

				AddComponent(entity, new PhysicsCollider
				{
					Value = collider
				});

				AddComponent(entity, new PhysicsVelocity());
				// The kinematic mass keeps the projectile from being pushed by contacts, and its
				// velocity alone moves it.
				AddComponent(entity, PhysicsMass.CreateKinematic(MassProperties.UnitSphere));
			}
		}
	}
}
