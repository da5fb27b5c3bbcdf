/*
 * Holds the serialized timing and limit values for automatic card draws and exposes each one as a
 * read-only property.
 */
using UnityEngine;

namespace TorneMex.Cards.Shared
{
    /// <summary>
    /// Central config for the card draw system. One asset per project;
    /// DrawManager reads all timing and limit values from here.
    /// </summary>
    [CreateAssetMenu(menuName = "DMH/Cards/Draw Config")]
    public sealed class DrawConfig : ScriptableObject
    {
        /// <summary>
        /// Stored as a double, but DrawManager casts it to float for its wait. Unlike the count
        /// fields, it has no Min attribute, so zero or a negative value is not blocked in the
        /// inspector.
        /// </summary>
        [SerializeField]
        [Tooltip("Seconds between automatic poker draws.")]
        private double _pokerDrawInterval = 3.0;

        [SerializeField]
        [Tooltip("Seconds between automatic spell draws.")]
        private double _spellDrawInterval = 3.0;

        [SerializeField]
        [Min(1)]
        [Tooltip("Max poker cards held in hand.")]
        private int _maxPoker = 8;

        [SerializeField]
        [Min(1)]
        [Tooltip("Max spell cards held in hand.")]
        private int _maxSpell = 3;

        /// <summary>
        /// DrawManager tries this many draws per poker tick and stops early when the hand fills or
        /// both piles are empty. For example, 3 with 7 of 8 cards held adds one card.
        /// </summary>
        [SerializeField]
        [Min(1)]
        [Tooltip("Number of poker cards drawn per poker tick.")]
        private int _cardsPerPokerDraw = 3;

        public double PokerDrawInterval => _pokerDrawInterval;
        public double SpellDrawInterval => _spellDrawInterval;
        public int MaxPoker => _maxPoker;
        public int MaxSpell => _maxSpell;
        public int CardsPerPokerDraw => _cardsPerPokerDraw;
    }
}
