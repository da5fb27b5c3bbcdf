/*
 * Bakes a list of enemy definition and prefab pairs into an EnemyPrefabEntry buffer on one entity
 * with no transform. Each entry links an EnemyId string to the entity baked from its prefab.
 */
using TorneMex.ECS.Components.Enemy;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class EnemyPrefabRegistryAuthoring : MonoBehaviour
	{
		[SerializeField]
		public EnemyPrefabMapping[] Entries = System.Array.Empty<EnemyPrefabMapping>();

		private class Baking : Baker<EnemyPrefabRegistryAuthoring>
		{
			public override void Bake(EnemyPrefabRegistryAuthoring authoring)
			{
				Entity registryEntity = GetEntity(TransformUsageFlags.None);
				DynamicBuffer<EnemyPrefabEntry> buffer = AddBuffer<EnemyPrefabEntry>(registryEntity);

				foreach (EnemyPrefabMapping mapping in authoring.Entries)
				{
					// Entries with no definition or an empty EnemyId are logged against this
					// component and skipped, so the buffer can hold fewer entries than the array.
					if (mapping.Definition == null || string.IsNullOrEmpty(mapping.Definition.EnemyId))
					{
						Debug.LogError(
							$"[{nameof(EnemyPrefabRegistryAuthoring)}] Entry has null Definition or empty EnemyId. " +
							$"Set EnemyId on every EnemyDefinitionSO used in this registry.",
							authoring);
						continue;
					}

					// GetEntity on the prefab GameObject bakes it as its own entity with a dynamic
					// transform and returns that entity for the entry.
					buffer.Add(new EnemyPrefabEntry
					{
						EnemyId = mapping.Definition.EnemyId,
						Prefab = GetEntity(mapping.EnemyPrefabGO, TransformUsageFlags.Dynamic)
					});
				}
			}
		}
	}
}
