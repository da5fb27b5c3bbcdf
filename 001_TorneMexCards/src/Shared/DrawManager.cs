/*
 * Runs two independent timed loops that move cards from the spell and poker decks into their
 * hands, announcing each draw on the signal bus. Discarded and added card signals are routed back
 * into the matching deck. Construct must run before OnEnable, because OnEnable uses the injected
 * bus and config. Disabling unsubscribes and cancels both loops, and re-enabling starts new ones.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Events;
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Events;
using TorneMex.Cards.Spell.Logic;
using TorneMex.Core.Events;
using UnityEngine;
using VContainer;

namespace TorneMex.Cards.Shared
{
    /// <summary>
    /// Automatically draws spell and poker cards on fixed intervals
    /// and returns discarded or added cards to their decks.
    /// </summary>
    public sealed class DrawManager : MonoBehaviour
    {
        private SignalBus _bus;
        private DrawConfig _config;
        private PokerDeck _pokerDeck;
        private PokerHand _pokerHand;
        private SpellHand _spellHand;
        private SpellDeck _spellDeck;
        /// <summary>
        /// Linked to destroyCancellationToken, so the loops stop on either disable or destruction;
        /// a new source is created on each enable.
        /// </summary>
        private CancellationTokenSource _cts;

        private void OnEnable()
        {
            _bus.Subscribe<SpellCardDiscardedSignal>(OnSpellCardDiscarded);
            _bus.Subscribe<PokerCardDiscardedSignal>(OnPokerCardDiscarded);
            _bus.Subscribe<SpellCardAddedSignal>(OnSpellCardAdded);

            _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            DrawLoop((float)_config.SpellDrawInterval, DrawSpell, _cts.Token).Forget();
            DrawLoop((float)_config.PokerDrawInterval, DrawPoker, _cts.Token).Forget();
        }

        private void OnDisable()
        {
            _bus.TryUnsubscribe<SpellCardDiscardedSignal>(OnSpellCardDiscarded);
            _bus.TryUnsubscribe<PokerCardDiscardedSignal>(OnPokerCardDiscarded);
            _bus.TryUnsubscribe<SpellCardAddedSignal>(OnSpellCardAdded);
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }

        [Inject]
        public void Construct(
            SignalBus bus,
            PokerDeck pokerDeck,
            SpellDeck spellDeck,
            SpellHand spellHand,
            PokerHand pokerHand,
            DrawConfig config)
        {
            _bus = bus;
            _spellHand = spellHand;
            _pokerHand = pokerHand;
            _config = config;
            _spellDeck = spellDeck;
            _pokerDeck = pokerDeck;

            // Decks are shuffled once, at injection, not on enable, so disabling and re-enabling
            // keeps the current piles.
            _spellDeck.Initialize();
            _pokerDeck.Initialize();
        }

        /// <summary>
        /// Waits before each draw, so the first draw comes one full interval after enabling.
        /// Cancellation during the wait ends the loop quietly through the caught exception.
        /// </summary>
        private static async UniTaskVoid DrawLoop(float interval, System.Action draw, CancellationToken ct)
        {
            try
            {
                while (true)
                {
                    await UniTask.WaitForSeconds(interval, cancellationToken: ct);
                    draw();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void DrawSpell()
        {
            // Fullness is checked before drawing, so a full hand leaves the deck untouched instead
            // of pulling a card with nowhere to go.
            if (_spellHand.IsFull || !_spellDeck.TryDraw(out var card))
                return;

            _spellHand.Add(card);
            _bus.Fire(new SpellCardDrawnSignal(card));
        }

        private void DrawPoker()
        {
            for (var i = 0; i < _config.CardsPerPokerDraw; i++)
            {
                if (_pokerHand.IsFull || !_pokerDeck.TryDraw(out var card))
                    break;

                _pokerHand.Add(card);
                _bus.Fire(new PokerCardDrawnSignal(card));
            }
        }

        /// <summary>
        /// An added spell card goes into the draw pile at a random position, while discarded cards
        /// wait in the discard pile until the draw pile empties.
        /// </summary>
        private void OnSpellCardAdded(SpellCardAddedSignal signal) => _spellDeck.Add(signal.SpellCard);

        private void OnSpellCardDiscarded(SpellCardDiscardedSignal signal) => _spellDeck.Discard(signal.SpellCard);

        private void OnPokerCardDiscarded(PokerCardDiscardedSignal signal) => _pokerDeck.Discard(signal.Card);
    }
}
