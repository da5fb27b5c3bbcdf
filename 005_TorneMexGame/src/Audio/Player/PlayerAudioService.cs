using System;
using TorneMex.Core.Audio;
using TorneMex.Core.Interfaces;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Game.Audio.Player
{
    /// <summary>
    /// Player audio service.
    /// Subscribes to IPlayerHealth events for automatic FMOD playback.
    /// - OnHealthChanged: detects damage by comparing current vs last known health
    /// - OnDied: plays death sound
    /// </summary>
    public sealed class PlayerAudioService : IInitializable, IDisposable
    {
        private readonly PlayerAudioConfigSO _config;
        private readonly IPlayerHealth _playerHealth;
        private float _lastKnownHealth;

        [Preserve]
        public PlayerAudioService(PlayerAudioConfigSO config, IPlayerHealth playerHealth)
        {
            _config = config;
            _playerHealth = playerHealth;
        }

        void IInitializable.Initialize()
        {
            // Initialize last known health to current health (or max if not yet set)
            _lastKnownHealth = _playerHealth.Current > 0f ? _playerHealth.Current : _playerHealth.Max;

            _playerHealth.OnHealthChanged += OnHealthChanged;
            _playerHealth.OnDied += OnDied;
        }

        /// <summary>
        /// Unsubscribes the same handlers added in Initialize so the health source does not keep
        /// calling into a disposed service.
        /// </summary>
        void IDisposable.Dispose()
        {
            _playerHealth.OnHealthChanged -= OnHealthChanged;
            _playerHealth.OnDied -= OnDied;
        }

        private void OnHealthChanged(float current, float max)
        {
            // Play hurt sound only if health actually decreased (damage taken, not healing)
            if (current < _lastKnownHealth && current > 0f)
            {
                FmodAudio.Play2D(_config.Hurt, nameof(_config.Hurt));
            }

            // Updated on every change, including heals, so the next comparison is against the
            // latest value.
            _lastKnownHealth = current;
        }

        private void OnDied()
        {
            FmodAudio.Play2D(_config.Dead, nameof(_config.Dead));
        }
    }
}
