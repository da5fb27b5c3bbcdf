/*
 * Plays a 2D FMOD one-shot for each card game signal: spell draw, poker draw, poker select and
 * deselect, and spell card play. Initialize subscribes five handlers on the SignalBus and Dispose
 * removes the same five, so a signal raised before Initialize or after Dispose makes no sound.
 * Each handler ignores its signal's contents and passes the matching event from CardAudioConfigSO,
 * plus a fixed label, to FmodAudio.Play2D. Both fields are set in the constructor and never change
 * afterwards.
 */
using System;
using TorneMex.Cards.Audio;
using TorneMex.Cards.Poker.Events;
using TorneMex.Cards.Spell.Events;
using TorneMex.Core.Audio;
using TorneMex.Core.Events;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Cards.Audio
{
    /// <summary>
    /// Bridges card game signals to FMOD one-shots:
    /// <list type="bullet">
    ///   <item>Spell draw (2D)</item>
    ///   <item>Poker draw / select / deselect (2D)</item>
    ///   <item>Spell card play (2D)</item>
    /// </list>
    /// Spell delivery sounds are played by <c>SpellDeliveryAudioService</c>.
    /// </summary>
    public sealed class CardAudioService : IInitializable, IDisposable
    {
        /// <summary>
        /// Preserve keeps Unity's managed code stripping from removing this constructor, which has
        /// no direct caller here.
        /// </summary>
        [Preserve]
        public CardAudioService(SignalBus signalBus, CardAudioConfigSO config)
        {
            _signalBus = signalBus;
            _config    = config;
        }

        // ------------------------------------------------------------------ //
        //  Public API                                                          //
        // ------------------------------------------------------------------ //

        void IDisposable.Dispose()
        {
            // Removes exactly the signal type and handler pairs that Initialize adds; each pair
            // must match its subscription for the handler to come off.
            _signalBus.TryUnsubscribe<SpellCardDrawnSignal>(OnSpellDrawn);
            _signalBus.TryUnsubscribe<PokerCardDrawnSignal>(OnPokerDrawn);
            _signalBus.TryUnsubscribe<PokerCardSelectedSignal>(OnPokerSelected);
            _signalBus.TryUnsubscribe<PokerCardDeselectedSignal>(OnPokerDeselected);
            // Spell.Events resolves to TorneMex.Cards.Spell.Events through the enclosing
            // namespace.
            _signalBus.TryUnsubscribe<Spell.Events.SpellCardPlayedSignal>(OnSpellPlayed);
        }

        void IInitializable.Initialize()
        {
            // Subscriptions hold until Dispose runs.
            _signalBus.Subscribe<SpellCardDrawnSignal>(OnSpellDrawn);
            _signalBus.Subscribe<PokerCardDrawnSignal>(OnPokerDrawn);
            _signalBus.Subscribe<PokerCardSelectedSignal>(OnPokerSelected);
            _signalBus.Subscribe<PokerCardDeselectedSignal>(OnPokerDeselected);
            _signalBus.Subscribe<Spell.Events.SpellCardPlayedSignal>(OnSpellPlayed);
        }

        // ------------------------------------------------------------------ //
        //  Handlers                                                            //
        // ------------------------------------------------------------------ //

        private void OnSpellDrawn(SpellCardDrawnSignal _)
            => FmodAudio.Play2D(_config.SpellDraw, "SpellDraw");

        /// <summary>
        /// The string is a label sent with the event; the signal payload is unused, so every poker
        /// draw plays the same event.
        /// </summary>
        private void OnPokerDrawn(PokerCardDrawnSignal _)
            => FmodAudio.Play2D(_config.PokerDraw, "PokerDraw");

        private void OnPokerSelected(PokerCardSelectedSignal _)
            => FmodAudio.Play2D(_config.PokerSelect, "PokerSelect");

        private void OnPokerDeselected(PokerCardDeselectedSignal _)
            => FmodAudio.Play2D(_config.PokerDeselect, "PokerDeselect");
        /// <summary>
        /// Only spell card plays reach the CardPlay event; this class subscribes to no poker play
        /// signal.
        /// </summary>
        private void OnSpellPlayed(Spell.Events.SpellCardPlayedSignal _)
            => FmodAudio.Play2D(_config.CardPlay, "CardPlay");
        // ------------------------------------------------------------------ //
        //  Fields                                                              //
        // ------------------------------------------------------------------ //

        private readonly CardAudioConfigSO _config;
        /// <summary>
        /// Read by every handler and by both subscription methods.
        /// </summary>
        private readonly SignalBus _signalBus;
    }
}
