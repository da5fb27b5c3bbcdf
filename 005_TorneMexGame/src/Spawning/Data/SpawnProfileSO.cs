/*
 * Serialized spawn data: a profile that holds a list of spawn entries, an alive cap, a shape
 * config, a scaling curve and optional base scaling, along with the two row structs it stores. The
 * getters return the stored values as they are, and nothing here checks or interprets them.
 */
using System;
using System.Collections.Generic;
using TorneMex.ECS.Components.Spawning;
using TorneMex.Game.Enemies.Data;
using UnityEngine;

namespace TorneMex.Game.Spawning.Data
{
    /// <summary>
    /// The spawn schedule of a run: entries, the alive cap, where enemies appear and how they scale.
    /// </summary>
    public sealed class SpawnProfileSO : ScriptableObject
    {
        [SerializeField] private List<SpawnEntry> _entries = new();
        [SerializeField] private int _maxAliveEnemies;
        [SerializeField] private SpawnShapeConfig _shapeConfig;
        [SerializeField] private TimeScalingCurveSO _scalingCurve;
        [SerializeField] private bool _useBaseScaling;
        [SerializeField] private ScalingParams _baseScaling;

        public IReadOnlyList<SpawnEntry> Entries => _entries;
        public int MaxAliveEnemies => _maxAliveEnemies;
        /// <summary>
        /// Returns the stored shape config unchanged, with no resolving done here.
        /// </summary>
        public SpawnShapeConfig ResolvedShapeConfig => _shapeConfig;
        public TimeScalingCurveSO ScalingCurve => _scalingCurve;
        /// <summary>
        /// Null unless _useBaseScaling is set, so _baseScaling is ignored while the flag is off.
        /// GameScene turns the flag on, which makes this return (1.5, 1, 1.25).
        /// </summary>
        public ScalingParams? BaseScaling => _useBaseScaling ? _baseScaling : null;
    }

    [Serializable]
    public struct SpawnEntry
    {
        public EnemyDefinitionSO Enemy;
        public float StartTime;
        public float EndTime;
        public float SpawnRate;
        public bool IsHorde;
        public int HordeCount;
    }

    [Serializable]
    public struct SpawnShapeConfig
    {
        public SpawnShape Shape;
        public float RingMinRadius;
        public float RingMaxRadius;
        public float BandMinXOffset;
        public float BandMaxXOffset;
        public float BandMinZ;
        public float BandMaxZ;
    }
}
