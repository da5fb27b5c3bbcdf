/*
 * Contract for spawning enemies from a definition at a position with optional scaling, and for
 * counting living enemies.
 */
using TorneMex.Game.Enemies.Data;
using TorneMex.Game.Spawning.Data;
using UnityEngine;

namespace TorneMex.Game.Bridges.Enemy
{
    public interface IEnemySpawner
    {
        bool IsReady { get; }

        void Spawn(EnemyDefinitionSO definition, Vector3 position, ScalingParams? scaling = null);

        int GetAliveEnemyCount();
    }
}
