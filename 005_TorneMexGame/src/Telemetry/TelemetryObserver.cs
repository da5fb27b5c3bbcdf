/*
 * Forwards gameplay signals from the signal bus to the telemetry service as progression and design
 * events. Initialize subscribes one handler per signal type and Dispose removes them, so events
 * are reported only between those two calls. Run start, completion and failure are reported as
 * progression events under "Run", keyed by character id. A failure also sends a design event with
 * its reason and duration, and enemy deaths and slow-motion toggles become design events with
 * colon-separated names.
 */
using System;
using TorneMex.Core.Events;
using TorneMex.Core.Telemetry;
using TorneMex.Game.Enemies.Events;
using TorneMex.Game.Run.Events;
using TorneMex.Game.SlowMo.Events;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Game.Telemetry
{
    /// <summary>
    /// Preserve keeps Unity's managed code stripping from removing the type and its constructor,
    /// which are only reached through the container.
    /// </summary>
    [Preserve]
    public sealed class TelemetryObserver : IInitializable, IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly ITelemetryService _telemetry;

        [Preserve]
        public TelemetryObserver(SignalBus signalBus, ITelemetryService telemetry)
        {
            _signalBus = signalBus;
            _telemetry = telemetry;
        }

        public void Initialize()
        {
            _signalBus.Subscribe<RunStartedSignal>(OnRunStarted);
            _signalBus.Subscribe<RunCompletedSignal>(OnRunCompleted);
            _signalBus.Subscribe<RunFailedSignal>(OnRunFailed);
            _signalBus.Subscribe<EnemyDiedSignal>(OnEnemyDied);
            _signalBus.Subscribe<SlowMoActivatedSignal>(OnSlowMoActivated);
            _signalBus.Subscribe<SlowMoDeactivatedSignal>(OnSlowMoDeactivated);
        }

        public void Dispose()
        {
            _signalBus.TryUnsubscribe<RunStartedSignal>(OnRunStarted);
            _signalBus.TryUnsubscribe<RunCompletedSignal>(OnRunCompleted);
            _signalBus.TryUnsubscribe<RunFailedSignal>(OnRunFailed);
            _signalBus.TryUnsubscribe<EnemyDiedSignal>(OnEnemyDied);
            _signalBus.TryUnsubscribe<SlowMoActivatedSignal>(OnSlowMoActivated);
            _signalBus.TryUnsubscribe<SlowMoDeactivatedSignal>(OnSlowMoDeactivated);
        }

        private void OnRunStarted(RunStartedSignal signal)
        {
            // A run that has just started has no score, so null is passed as the value.
            _telemetry.TrackProgression(TelemetryProgressionStatus.Start, "Run", signal.CharacterId, null);
        }

        private void OnRunCompleted(RunCompletedSignal signal)
        {
            _telemetry.TrackProgression(
                TelemetryProgressionStatus.Complete,
                "Run",
                signal.CharacterId,
                signal.Score);
        }

        private void OnRunFailed(RunFailedSignal signal)
        {
            _telemetry.TrackProgression(
                TelemetryProgressionStatus.Fail,
                "Run",
                signal.CharacterId,
                signal.Score);
            // The failure reason is part of the event name, so each distinct reason becomes its
            // own design event, with the run's duration in seconds as its value.
            _telemetry.TrackDesign($"Run:Failed:{signal.Reason}", signal.DurationSeconds);
        }

        private void OnEnemyDied(EnemyDiedSignal signal)
        {
            // The enemy id is part of the event name, so kills are counted per enemy type, with no
            // value attached.
            _telemetry.TrackDesign($"Combat:EnemyKilled:{signal.EnemyId}", null);
        }

        private void OnSlowMoActivated(SlowMoActivatedSignal _)
        {
            // Activation and deactivation are sent as separate events with no value.
            _telemetry.TrackDesign("SlowMo:Activated", null);
        }

        private void OnSlowMoDeactivated(SlowMoDeactivatedSignal _)
        {
            _telemetry.TrackDesign("SlowMo:Deactivated", null);
        }
    }
}
