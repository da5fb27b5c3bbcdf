/*
 * Bakes an enemy GameObject into an ECS entity from its EnemyDefinitionSO. The stats become
 * EnemyStatsData plus the shared combat components, the AI state starts at Chase with no attack
 * cooldown, and the definition's EnemyId is stored on the entity. The material colour of the first
 * child MeshRenderer is read once and written both as the stored base tint and as the URP
 * per-entity base colour.
 */
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Status;
using TorneMex.Game.Enemies.Data;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Rendering;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class EnemyAuthoring : MonoBehaviour
	{
		[SerializeField]
		public EnemyDefinitionSO Definition;

		private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");

		private class Baker : Baker<EnemyAuthoring>
		{
			public override void Bake(EnemyAuthoring authoring)
			{
				Entity entity = GetEntity(TransformUsageFlags.Dynamic);
				// Definition and its Stats are read without checks, so an unassigned Definition
				// makes the bake fail.
				EnemyStatsSO stats = authoring.Definition.Stats;

				AddComponent(entity, new EnemyTag());
				AddComponent(entity, new EnemyStatsData
				{
					ContactDamage = stats.ContactDamage,
					AttackRange = stats.AttackRange,
					AttackCooldown = stats.AttackCooldown
				});
				this.AddCombatArchetype(entity, stats.MaxHealth, stats.MoveSpeed, TargetType.Enemy, new SeparationConfig
				{
					Radius = stats.SeparationRadius,
					Weight = stats.SeparationWeight,
					Enabled = stats.SeparationEnabled
				});
				AddComponent(entity, new EnemyAIStateData { Value = EnemyAIState.Chase });
				AddComponent(entity, new EnemyAttackCooldown { Remaining = 0f });
				AddComponent(entity, new EnemyDefinitionId { Value = authoring.Definition.EnemyId });
				float4 baseColor = ReadMaterialBaseColor(authoring);
				// The same colour goes into both components, so the entity starts drawn in its
				// material's colour and also keeps its own copy of that colour.
				AddComponent(entity, new EnemyBaseTintColor { Value = baseColor });
				AddComponent(entity, new URPMaterialPropertyBaseColor { Value = baseColor });
				AddComponent(entity, new AnimationStateData { Speed01 = 0f });
			}

			private float4 ReadMaterialBaseColor(EnemyAuthoring authoring)
			{
				MeshRenderer renderer = authoring.GetComponentInChildren<MeshRenderer>();
				Material mat = renderer != null ? renderer.sharedMaterial : null;
				// With no renderer or no material, opaque white is used.
				if (mat == null) return new float4(1f, 1f, 1f, 1f);
				// DependsOn makes the baker rerun when the material asset changes, so an edited
				// colour is picked up.
				DependsOn(mat);
				// .linear converts the sRGB colour to linear space, and a shader without
				// _BaseColor falls back to white.
				Color c = mat.HasProperty(BaseColorId) ? mat.GetColor(BaseColorId).linear : Color.white.linear;
				return new float4(c.r, c.g, c.b, c.a);
			}
		}
	}
}
