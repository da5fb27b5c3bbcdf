/*
 * Copies five status tint colours from a StatusTintConfigSO onto one entity with no transform,
 * converting each to a linear float4.
 */
using TorneMex.ECS.Components.Status;
using TorneMex.Game.Data;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class StatusTintConfigAuthoring : MonoBehaviour
	{
		[SerializeField]
		private StatusTintConfigSO _config;

		private class Baker : Baker<StatusTintConfigAuthoring>
		{
			public override void Bake(StatusTintConfigAuthoring authoring)
			{
				StatusTintConfigSO config = authoring._config;
				// DependsOn rebakes the entity when the asset's colours change. config is not
				// null-checked, so an unassigned asset fails at the field reads below.
				DependsOn(config);

				Entity entity = GetEntity(TransformUsageFlags.None);
				AddComponent(entity, new StatusTintConfig
				{
					Base = ToFloat4(config.Base),
					Slowed = ToFloat4(config.Slowed),
					Oiled = ToFloat4(config.Oiled),
					Electrified = ToFloat4(config.Electrified),
					Burned = ToFloat4(config.Burned)
				});
			}

			private static float4 ToFloat4(Color c)
			{
				// Converting from sRGB to linear matches how EnemyAuthoring reads its base colour,
				// so tints and base colours share one colour space.
				Color l = c.linear;
				return new float4(l.r, l.g, l.b, l.a);
			}
		}
	}
}
