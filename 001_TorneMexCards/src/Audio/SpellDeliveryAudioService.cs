/*
 * Plays FMOD sounds for spell delivery signals. One-shots either follow a target or sound at a
 * fixed position, while each persistent area zone gets one looped 3D instance kept for its whole
 * lifetime. Loop handles are stored per zone Entity: added when the zone starts, removed and faded
 * out when it ends. Dispose unsubscribes first and then stops every remaining loop at once without
 * fadeout.
 */
using System;
using System.Collections.Generic;
using TorneMex.Cards.Spell.Events;
using TorneMex.Core.Audio;
using TorneMex.Core.Events;
using Unity.Entities;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Cards.Audio
{
    /// <summary>
    /// FMOD playback for Spell delivery events:
    /// positional or attached one-shots and looped persistent zones.
    /// </summary>
    public sealed class SpellDeliveryAudioService : IInitializable, IDisposable
    {
        /// <summary>
        /// Holds a handle only between a zone's start signal and its end signal.
        /// </summary>
        private readonly Dictionary<Entity, FmodLoopHandle> _persistentLoops = new();
        private readonly SignalBus _signalBus;

        [Preserve]
        public SpellDeliveryAudioService(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        void IDisposable.Dispose()
        {
            _signalBus.TryUnsubscribe<SpellSfxOneShotSignal>(OnOneShot);
            _signalBus.TryUnsubscribe<SpellPersistentAoeStartedSignal>(OnPersistentStart);
            _signalBus.TryUnsubscribe<SpellPersistentAoeEndedSignal>(OnPersistentEnd);

            // Handlers are already unsubscribed, so no end signal can touch the dictionary while
            // the remaining loops are stopped immediately.
            foreach (FmodLoopHandle handle in _persistentLoops.Values)
                FmodAudio.StopLooped(handle, allowFadeout: false);

            _persistentLoops.Clear();
        }

        void IInitializable.Initialize()
        {
            _signalBus.Subscribe<SpellSfxOneShotSignal>(OnOneShot);
            _signalBus.Subscribe<SpellPersistentAoeStartedSignal>(OnPersistentStart);
            _signalBus.Subscribe<SpellPersistentAoeEndedSignal>(OnPersistentEnd);
        }

        private void OnOneShot(SpellSfxOneShotSignal signal)
        {
            // A non-null FollowTarget takes priority, and Position is then ignored.
            if (signal.FollowTarget != null)
            {
                FmodAudio.PlayAttached(signal.Sfx, signal.FollowTarget, signal.SourceLabel);
                return;
            }

            FmodAudio.PlayAt(signal.Sfx, signal.Position, signal.SourceLabel);
        }

        private void OnPersistentStart(SpellPersistentAoeStartedSignal signal)
        {
            // Play once — the instance stays alive for the full zone lifetime.
            // FMOD manages the loop internally; we only stop at zone end.
            FmodLoopHandle handle = FmodAudio.StartLooped3D(
                signal.Sfx,
                signal.Origin,
                signal.SourceLabel);

            // Keyed by zone so the matching end signal can find and stop this loop.
            _persistentLoops[signal.Zone] = handle;
        }

        private void OnPersistentEnd(SpellPersistentAoeEndedSignal signal)
        {
            // Remove also takes out the handle, so an end for an unknown or already ended zone
            // does nothing.
            if (!_persistentLoops.Remove(signal.Zone, out FmodLoopHandle handle))
                return;

            FmodAudio.StopLooped(handle, allowFadeout: true);
        }
    }
}
