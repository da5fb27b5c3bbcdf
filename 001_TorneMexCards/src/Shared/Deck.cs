/*
 * Keeps a shuffled draw pile and a discard pile for one card family, filled from a serialized card
 * list. Initialize must run before drawing, and when the draw pile runs dry a draw shuffles the
 * discard pile back in first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorneMex.Cards.Shared
{
    /// <summary>
    /// Shared draw/discard deck. Generic over any CardSO type.
    /// Subclassed per card family (PokerDeck, SpellDeck).
    /// </summary>
    public abstract class Deck<T> : Deck where T : CardSO
    {
        /// <summary>
        /// The authored card list; Initialize copies it into the draw pile, so drawing and
        /// discarding never modify this list.
        /// </summary>
        [SerializeField] private List<T> _cards = new();

        private readonly List<T> _draw = new();
        private readonly List<T> _discard = new();

        public int DrawCount => _draw.Count;
        public int DiscardCount => _discard.Count;

        public void Initialize()
        {
            _draw.Clear();
            _draw.AddRange(_cards);
            _discard.Clear();
            Shuffle(_draw);
        }

        /// <summary>
        /// Takes the card from the end of the draw pile. Returns false with a null card only when
        /// both piles are empty.
        /// </summary>
        public bool TryDraw(out T card)
        {
            if (_draw.Count == 0)
            {
                if (_discard.Count == 0)
                {
                    card = null;
                    return false;
                }

                ReshuffleDiscardIntoDraw();
            }

            card = _draw[^1];
            _draw.RemoveAt(_draw.Count - 1);
            return true;
        }

        public void Discard(T card) => _discard.Add(card);

        /// <summary>
        /// Random.Range with int arguments excludes the maximum, so the index runs from 0 to Count
        /// inclusive; on an empty pile the card goes in at index 0.
        /// </summary>
        public void Add(T card) => _draw.Insert(Random.Range(0, _draw.Count + 1), card);

        private void ReshuffleDiscardIntoDraw()
        {
            _draw.AddRange(_discard);
            _discard.Clear();
            Shuffle(_draw);
        }

        /// <summary>
        /// Fisher-Yates shuffle: n walks down from Count-1 to 1, and each slot swaps with a random
        /// slot at or below it. For 3 cards, k is first drawn from 0..2, then from 0..1.
        /// </summary>
        private static void Shuffle(List<T> list)
        {
            var n = list.Count;
            while (n > 1)
            {
                n--;
                var k = Random.Range(0, n + 1);
                (list[n], list[k]) = (list[k], list[n]);
            }
        }
    }

    /// <summary>Non-generic base so callers can hold a reference without knowing T.</summary>
    public abstract class Deck : ScriptableObject
    {
    }
}
