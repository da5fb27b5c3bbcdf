/*
 * Tracks which poker cards are selected and keeps a strength score for them. Selection changes
 * arrive as selected and deselected signals on the SignalBus; the handlers update the list,
 * rescore it with PokerHandScorer and fire a HandSummaryChangedSignal. Initialize must run before
 * those signals reach it, and Dispose removes the handlers.
 */
using System;
using System.Collections.Generic;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Poker.Events;
using TorneMex.Core.Events;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Cards.Poker.Logic
{
    public sealed class PokerSelectionService : IInitializable, IDisposable
    {
        private readonly SignalBus _bus;
        private readonly PokerModifiers _modifiers;
        private readonly PokerHand _pokerHand;
        private readonly List<PokerCardSO> _selected = new();

        [Preserve]
        public PokerSelectionService(SignalBus bus, PokerHand pokerHand, PokerModifiers modifiers)
        {
            _bus = bus;
            _pokerHand = pokerHand;
            _modifiers = modifiers;
        }

        public IReadOnlyList<PokerCardSO> Selected => _selected;
        public double HandStrength { get; private set; }

        void IInitializable.Initialize()
        {
            _bus.Subscribe<PokerCardSelectedSignal>(OnSelected);
            _bus.Subscribe<PokerCardDeselectedSignal>(OnDeselected);
        }

        void IDisposable.Dispose()
        {
            _bus.TryUnsubscribe<PokerCardSelectedSignal>(OnSelected);
            _bus.TryUnsubscribe<PokerCardDeselectedSignal>(OnDeselected);
        }

        /// <summary>
        /// Searches the whole PokerHand rather than the current selection; FindHighCard does the
        /// same.
        /// </summary>
        public Dictionary<PokerCombination, List<PokerCardSO>> FindBestCombinations()
        {
            return PokerCombinationFinder.FindBestCombinations(_pokerHand.Cards);
        }

        public PokerCardSO FindHighCard()
        {
            return PokerCombinationFinder.FindHighCard(_pokerHand.Cards);
        }

        /// <summary>
        /// Never edits the list itself: it fires deselect signals for dropped cards, then select
        /// signals for added ones, and relies on its own handlers to apply them, so each change
        /// triggers a separate rescore.
        /// </summary>
        public void SetSelection(IReadOnlyList<PokerCardSO> cards)
        {
            var incoming = new HashSet<PokerCardSO>(cards);
            var current = new HashSet<PokerCardSO>(_selected);

            foreach (var card in current)
            {
                if (!incoming.Contains(card))
                {
                    _bus.Fire(new PokerCardDeselectedSignal(card));
                }
            }

            foreach (var card in incoming)
            {
                if (!current.Contains(card))
                {
                    _bus.Fire(new PokerCardSelectedSignal(card));
                }
            }
        }

        /// <summary>
        /// Empties the list without firing deselect signals, then rescores once, which reports no
        /// combination and zero strength.
        /// </summary>
        public void ClearSelection()
        {
            _selected.Clear();
            Recompute();
        }

        private void OnSelected(PokerCardSelectedSignal signal)
        {
            // Duplicate select signals are ignored, so each card is held once.
            if (_selected.Contains(signal.Card))
            {
                return;
            }
            _selected.Add(signal.Card);
            Recompute();
        }

        private void OnDeselected(PokerCardDeselectedSignal signal)
        {
            // Rescores only when the card was actually in the selection.
            if (_selected.Remove(signal.Card))
            {
                Recompute();
            }
        }

        private void Recompute()
        {
            var (combination, strength) = PokerHandScorer.Evaluate(_selected, _modifiers);
            HandStrength = strength;
            _bus.Fire(new HandSummaryChangedSignal(combination, strength));
        }
    }
}
