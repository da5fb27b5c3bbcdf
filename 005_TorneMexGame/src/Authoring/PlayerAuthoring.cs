/*
 * Bakes the player GameObject into an entity tagged as player and hitbox, with the shared combat
 * components built from PlayerStatsSO and a kinematic physics body.
 */
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Shared;
using TorneMex.ECS.Components.Status;
using TorneMex.Core.Player;
using Unity.Entities;
using Unity.Physics;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class PlayerAuthoring : MonoBehaviour
	{
		[SerializeField] private PlayerStatsSO _stats;

		private class Baker : Baker<PlayerAuthoring>
		{
			public override void Bake(PlayerAuthoring authoring)
			{
				Entity entity = GetEntity(TransformUsageFlags.Dynamic);
				PlayerStatsSO stats = authoring._stats;

				AddComponent(entity, new PlayerTag());
				AddComponent(entity, new PlayerHitboxTag());
				// No separation argument is passed, so the player gets a default SeparationConfig.
				this.AddCombatArchetype(entity, stats.MaxHealth, stats.Speed, TargetType.Player);

				// Physics components for kinematic movement
				AddComponent(entity, new PhysicsVelocity());
				// A kinematic mass has zero inverse mass and inertia, so contacts never push the
				// body and it moves only through its velocity.
				AddComponent(entity, PhysicsMass.CreateKinematic(MassProperties.UnitSphere));
				AddComponent(entity, new AnimationStateData { Speed01 = 0f });
			}
		}
	}
}
