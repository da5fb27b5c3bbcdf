using System.Collections.Generic;

namespace TorneMex.Cards.Shared
{
    /// <summary>
    /// Plain C# domain model that holds a fixed-size collection of a single card type.
    /// Enforces size constraints and provides the add/remove operations used by HandUI.
    /// </summary>
    /// <typeparam name="T">Any card type that inherits from CardSO.</typeparam>
    public abstract class Hand<T> where T : CardSO
    {
        private readonly int _maxSize;
        private readonly List<T> _cards = new();

        protected Hand(int maxSize)
        {
            _maxSize = maxSize;
        }

        public IReadOnlyList<T> Cards => _cards;
        /// <summary>
        /// Uses &gt;= so a hand built with a max size of zero or less always counts as full.
        /// </summary>
        public bool IsFull => _cards.Count >= _maxSize;

        /// <summary>Adds a card to the hand. Returns false if the hand is full.</summary>
        public bool Add(T card)
        {
            if (IsFull) return false;
            _cards.Add(card);
            return true;
        }

        /// <summary>Removes a card from the hand. Returns false if it was not found.</summary>
        public bool Remove(T card) => _cards.Remove(card);
    }
}
