/*
 * Gives enemy and player entities one common combat layout of health, movement speed, separation,
 * damage and heal buffers, and status-effect components. Callers pass the entity from their own
 * GetEntity call plus stats. Every status tag starts present but disabled, each paired with a
 * zero-initialized state component.
 */
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Shared;
using TorneMex.ECS.Components.Status;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public static class CombatBakingExtensions
	{
		public static void AddCombatArchetype<T>(
			this Baker<T> baker, Entity entity, float maxHealth, float moveSpeed,
			TargetType entityType, SeparationConfig separation = default)
			where T : Component
		{
			baker.AddComponent(entity, new EntityTypeData { Value = entityType });
			// Health starts full: maxHealth 100 gives Current 100 and Max 100.
			baker.AddComponent(entity, new HealthData { Current = maxHealth, Max = maxHealth });
			baker.AddComponent(entity, separation);
			baker.AddComponent(entity, new SeparationForce());
			// Adding DeadTag and then disabling it keeps it in the entity's archetype from the
			// start, so it can be switched on later without a structural change.
			baker.AddComponent<DeadTag>(entity);
			baker.SetComponentEnabled<DeadTag>(entity, false);
			baker.AddBuffer<PendingDamage>(entity);
			baker.AddBuffer<PendingHeal>(entity);
			baker.AddComponent(entity, new MoveSpeedData { BaseSpeed = moveSpeed, Multiplier = 1f });

			// Status effect tags (disabled by default)
			baker.AddComponent<BurningTag>(entity);
			baker.SetComponentEnabled<BurningTag>(entity, false);
			baker.AddComponent(entity, new BurnState());

			baker.AddComponent<SlowedTag>(entity);
			baker.SetComponentEnabled<SlowedTag>(entity, false);
			baker.AddComponent(entity, new SlowState());

			baker.AddComponent<OiledTag>(entity);
			baker.SetComponentEnabled<OiledTag>(entity, false);
			baker.AddComponent(entity, new OiledState());

			baker.AddComponent<ElectrifiedTag>(entity);
			baker.SetComponentEnabled<ElectrifiedTag>(entity, false);
			baker.AddComponent(entity, new ElectrifiedState());

			baker.AddComponent<KnockbackedTag>(entity);
			baker.SetComponentEnabled<KnockbackedTag>(entity, false);
			baker.AddComponent(entity, new KnockbackState());
		}
	}
}
