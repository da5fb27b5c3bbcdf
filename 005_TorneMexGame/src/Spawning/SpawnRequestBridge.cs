/*
 * Each tick, drains the pending spawn requests that the ECS side writes into a buffer on the spawn
 * singleton entity, and hands each one to the injected enemy spawner. Every spawn gets the same
 * stat scaling for that tick: the profile's base scaling multiplied by the time curve's value at
 * the timer's elapsed time. Enemy definitions and scaling settings come from the initializer.
 */
using TorneMex.ECS.Components;
using TorneMex.ECS.Components.Spawning;
using TorneMex.Game.Bridges;
using TorneMex.Game.Bridges.Enemy;
using TorneMex.Game.Spawning.Data;
using Unity.Entities;
using UnityEngine;
using VContainer;

namespace TorneMex.Game.Spawning {
    public sealed class SpawnRequestBridge : SingletonBridge {
        [SerializeField] private SpawnSystemInitializer _initializer;

        private ScalingParams? _baseScaling;
        private IEnemySpawner _spawner;
        private TimeScalingCurveSO _scalingCurve;

        protected override ComponentType SingletonComponent => ComponentType.ReadWrite<SpawnTimerData>();

        protected override void Start() {
            base.Start();
            _scalingCurve = _initializer.ScalingCurve;
            _baseScaling = _initializer.BaseScaling;
        }

        [Inject]
        public void Construct(IEnemySpawner spawner) {
            _spawner = spawner;
        }

        protected override void OnTick() {
            // While the spawner is not ready, nothing is drained, so requests wait in the buffer
            // until it is.
            if (!_spawner.IsReady) return;

            var timer = EntityManager.GetComponentData<SpawnTimerData>(Singleton);
            ScalingParams? current = _scalingCurve ? _scalingCurve.Evaluate(timer.ElapsedTime) : null;
            var composed = Compose(_baseScaling, current);

            var buffer = EntityManager.GetBuffer<PendingSpawn>(Singleton);
            if (buffer.Length == 0) return;

            var defs = _initializer.Definitions;
            var pending = new PendingSpawn[buffer.Length];
            for (var i = 0; i < buffer.Length; i++) {
                pending[i] = buffer[i];
            }

            // The requests are copied out and the buffer is cleared before any Spawn call, so the
            // loop does not read the DynamicBuffer while spawning runs.
            buffer.Clear();

            foreach (var p in pending) {
                _spawner.Spawn(defs[p.DefinitionIndex], new Vector3(p.Position.x, p.Position.y, p.Position.z),
                    composed);
            }
        }

        /// <summary>
        /// Multiplies each stat, and a missing side passes the other through unchanged; for
        /// example, base health 1.5 and curve health 2 give 3.
        /// </summary>
        private static ScalingParams? Compose(ScalingParams? a, ScalingParams? b) {
            if (a == null) return b;
            if (b == null) return a;
            var x = a.Value;
            var y = b.Value;
            return new ScalingParams(x.Health * y.Health, x.Speed * y.Speed, x.Damage * y.Damage);
        }
    }
}
