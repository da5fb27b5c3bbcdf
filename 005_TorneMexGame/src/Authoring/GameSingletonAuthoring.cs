/*
 * Bakes one entity with no transform that holds player position and input data, four empty event
 * and request buffers, and the separation grid settings. Other code can reach these shared values
 * on a single entity.
 */
using TorneMex.Core.Enemies;
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Xp;
using TorneMex.Game.Run.Data;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
	public sealed class GameSingletonAuthoring : MonoBehaviour
	{
		[SerializeField]
		private EnemySeparationGridConfigSO _separationGrid;

		private class Baker : Baker<GameSingletonAuthoring>
		{
			public override void Bake(GameSingletonAuthoring authoring)
			{
				Entity entity = GetEntity(TransformUsageFlags.None);
				AddComponent(entity, new PlayerPositionData());
				AddComponent(entity, new PlayerInputData());
				AddBuffer<PendingEnemyDeathEvent>(entity);
				AddBuffer<PendingXpCollection>(entity);
				AddBuffer<PendingPersistentAoeEnded>(entity);
				AddBuffer<EnemySpawnRequest>(entity);

				// A missing grid asset throws and fails this bake, instead of leaving the grid
				// settings at default values.
				EnemySeparationGridConfigSO grid = authoring._separationGrid
					?? throw new System.InvalidOperationException(
						$"{nameof(GameSingletonAuthoring)}: {nameof(_separationGrid)} is unassigned.");
				DependsOn(grid);
				// The cell size is stored as its reciprocal, so CellSize 2 gives InvCellSize 0.5
				// and a CellSize of 0 gives infinity.
				AddComponent(entity, new SeparationGridSingleton
				{
					InvCellSize = 1f / grid.CellSize,
					Capacity = grid.MaxWaveCapacity
				});
			}
		}
	}
}
