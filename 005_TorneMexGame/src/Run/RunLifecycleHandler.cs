using System;
using TorneMex.Core.Events;
using TorneMex.Core.Interfaces;
using TorneMex.Core.Player;
using TorneMex.Game.Run.Events;
using TorneMex.Game.Run.Services;
using UnityEngine;
using VContainer.Unity;

namespace TorneMex.Game.Run
{
    /// <summary>
    /// The run's lifecycle: fires RunStartedSignal when the scope starts and RunFailedSignal once
    /// when the player dies. The character id is the player stats asset's name, as CharacterSO
    /// falls back to its asset name.
    /// </summary>
    public sealed class RunLifecycleHandler : IStartable, IDisposable
    {
        private const string DeathReason = "Killed";

        private readonly SignalBus _signalBus;
        private readonly IPlayerHealth _playerHealth;
        private readonly RunXPService _xp;
        private readonly string _characterId;
        private float _startTime;

        public RunLifecycleHandler(SignalBus signalBus, IPlayerHealth playerHealth, RunXPService xp, PlayerStatsSO playerStats)
        {
            _signalBus = signalBus;
            _playerHealth = playerHealth;
            _xp = xp;
            _characterId = playerStats.name;
        }

        public void Start()
        {
            _startTime = Time.time;
            _playerHealth.OnDied += OnPlayerDied;
            _signalBus.Fire(new RunStartedSignal(_characterId));
        }

        public void Dispose()
        {
            _playerHealth.OnDied -= OnPlayerDied;
        }

        private void OnPlayerDied()
        {
            // IPlayerHealth raises OnDied once, so the run fails once.
            _signalBus.Fire(new RunFailedSignal(_characterId, _xp.TotalXp, DeathReason, Time.time - _startTime));
        }
    }
}
