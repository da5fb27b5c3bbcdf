/*
 * Inspector-serializable pairing of an enemy definition asset with an enemy prefab GameObject.
 */
using System;
using TorneMex.Game.Enemies.Data;
using UnityEngine;

namespace TorneMex.Game.Authoring
{
    [Serializable]
    public struct EnemyPrefabMapping
    {
        public EnemyDefinitionSO Definition;
        public GameObject EnemyPrefabGO;
    }
}
