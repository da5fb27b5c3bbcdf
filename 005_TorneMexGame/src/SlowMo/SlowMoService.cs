using System;
using TorneMex.Core.Events;
using TorneMex.Core.Input;
using TorneMex.Game.SlowMo.Events;
using UnityEngine;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Game.SlowMo
{
    /// <summary>
    /// While the slow-motion input is held the config's time scale applies; releasing it restores
    /// normal time.
    /// </summary>
    public sealed class SlowMoService : IInitializable, IDisposable
    {
        private readonly SlowMoConfigSO _config;
        private readonly InputReader _input;
        private readonly SignalBus _signalBus;
        private bool _active;

        [Preserve]
        public SlowMoService(SlowMoConfigSO config, InputReader input, SignalBus signalBus)
        {
            _config = config;
            _input = input;
            _signalBus = signalBus;
        }

        void IInitializable.Initialize()
        {
            _input.SlowMoInput += OnSlowMoInput;
        }

        void IDisposable.Dispose()
        {
            _input.SlowMoInput -= OnSlowMoInput;
        }

        private void OnSlowMoInput(bool held)
        {
            // Repeated presses or releases change nothing, so each signal fires once per hold.
            if (held == _active) return;
            _active = held;

            if (held)
            {
                Time.timeScale = _config.TimeScale;
                _signalBus.Fire(new SlowMoActivatedSignal());
            }
            else
            {
                Time.timeScale = 1f;
                _signalBus.Fire(new SlowMoDeactivatedSignal());
            }
        }
    }
}
