/*
 * Bakes one entity with no transform that holds an XP reward for each enemy id, along with the XP
 * orb settings. The reward buffer is filled from the enemy definitions array. The magnet, collect
 * and speed values and the default reward come from LevelingConfigSO, and the orb prefab entity is
 * baked from the orb GameObject.
 */
using TorneMex.ECS.Components.Xp;
using TorneMex.Game.Enemies.Data;
using TorneMex.Game.Run.Data;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class XpRewardRegistryAuthoring : MonoBehaviour
	{
		[SerializeField]
		private LevelingConfigSO _levelingConfig;

		[SerializeField]
		private GameObject _orbPrefab;

		[SerializeField]
		private EnemyDefinitionSO[] _enemies = System.Array.Empty<EnemyDefinitionSO>();

		private class Baker : Baker<XpRewardRegistryAuthoring>
		{
			public override void Bake(XpRewardRegistryAuthoring authoring)
			{
				Entity entity = GetEntity(TransformUsageFlags.None);

				// --- Reward registry buffer ---
				DynamicBuffer<XpRewardEntry> buffer = AddBuffer<XpRewardEntry>(entity);

				foreach (EnemyDefinitionSO enemy in authoring._enemies)
				{
					// Null definitions and empty ids are skipped silently, unlike the prefab
					// registry, which logs them.
					if (enemy == null || string.IsNullOrEmpty(enemy.EnemyId))
						continue;

					buffer.Add(new XpRewardEntry
					{
						EnemyId = enemy.EnemyId,
						XpValue = enemy.XpReward
					});
				}

				// --- Orb config singleton ---
				Entity orbPrefabEntity = GetEntity(authoring._orbPrefab, TransformUsageFlags.Dynamic);
				// The orb settings sit on the same entity as the reward buffer. OrbPrefab holds
				// the entity that the GetEntity call above baked from _orbPrefab.
				AddComponent(entity, new XpOrbConfig
				{
					MagnetRadius = authoring._levelingConfig.MagnetRadius,
					CollectRadius = authoring._levelingConfig.CollectRadius,
					MagnetSpeed = authoring._levelingConfig.MagnetSpeed,
					DefaultXpReward = authoring._levelingConfig.DefaultXpReward,
					OrbPrefab = orbPrefabEntity
				});
			}
		}
	}
}
