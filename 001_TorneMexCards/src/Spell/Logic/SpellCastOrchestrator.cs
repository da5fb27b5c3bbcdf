using System;
using System.Collections.Generic;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Events;
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Spell.Events;
using TorneMex.Core.Events;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Cards.Spell.Logic
{
    /// <summary>
    /// Resolves a spell cast once the spell HUD has confirmed the play: discards each poker
    /// component, then hands the aim point to SpellCaster. The component set is final when the
    /// signal arrives — the HUD gated the play on the spell card having one.
    /// </summary>
    public sealed class SpellCastOrchestrator : IInitializable, IDisposable
    {
        private readonly SignalBus _bus;
        private readonly PokerModifiers _modifiers;
        private readonly PokerHand _pokerHand;
        private readonly PokerSelectionService _selection;
        private readonly SpellCaster _spellCaster;

        [Preserve]
        public SpellCastOrchestrator(
            SignalBus bus,
            PokerHand pokerHand,
            SpellCaster spellCaster,
            PokerSelectionService selection,
            PokerModifiers modifiers)
        {
            _bus = bus;
            _pokerHand = pokerHand;
            _spellCaster = spellCaster;
            _selection = selection;
            _modifiers = modifiers;
        }

        /// <summary>
        /// TryUnsubscribe tolerates disposal when the subscription was never made.
        /// </summary>
        void IDisposable.Dispose()
        {
            _bus.TryUnsubscribe<SpellCardPlayedSignal>(CastSpell);
        }

        void IInitializable.Initialize()
        {
            _bus.Subscribe<SpellCardPlayedSignal>(CastSpell);
        }

        private void CastSpell(SpellCardPlayedSignal signal)
        {
            PokerCardSO[] components = signal.PokerCards;
            // A spell with no poker cards is never cast: nothing is discarded and nothing is
            // spawned.
            if (components.Length == 0)
            {
                return;
            }

            // The HUD scored the live selection snapshot; reuse its strength verbatim when the
            // source set is unchanged (the common case). Otherwise re-evaluate the signal set so
            // we never cast on a stale hand.
            IReadOnlyList<PokerCardSO> selected = _selection.Selected;
            // Order matters: the same cards in a different order count as a changed set and are
            // re-scored.
            bool sameSet = selected.Count == components.Length;
            if (sameSet)
            {
                for (int i = 0; i < selected.Count; i++)
                {
                    if (!ReferenceEquals(selected[i], components[i]))
                    {
                        sameSet = false;
                        break;
                    }
                }
            }

            // Strength is computed before discarding, since removal changes the hand the selection
            // refers to.
            double handStrength = sameSet
                ? _selection.HandStrength
                : PokerHandScorer.Evaluate(components, _modifiers).Strength;

            foreach (PokerCardSO card in components)
            {
                // A card no longer in the hand is skipped, so no removal or discard signal fires
                // for it twice.
                if (!_pokerHand.Remove(card))
                {
                    continue;
                }

                // Removed is fired before Discarded for each card.
                _bus.Fire(new PokerCardRemovedSignal(card));
                _bus.Fire(new PokerCardDiscardedSignal(card));
            }

            // The selection is cleared before casting so its snapshot does not outlive the
            // discarded cards.
            _selection.ClearSelection();
            _spellCaster.Cast(signal.SpellCard, signal.PlayedAt, handStrength);
        }
    }
}
