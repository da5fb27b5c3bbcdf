using System;
using System.Collections.Generic;
using TorneMex.Cards.Poker.Enums;
using UnityEngine;

namespace TorneMex.Cards.Poker.Data
{
    /// <summary>
    /// Designer-authored registry mapping each <see cref="PokerCombination"/> to
    /// its score multiplier. Edit values live in the Inspector and are cached into
    /// an <see cref="IReadOnlyDictionary{TKey,TValue}"/> on enable for fast runtime lookup.
    /// </summary>
    [CreateAssetMenu(
        fileName = "PokerModifiers",
        menuName = "TorneMex/Card System/Poker Modifiers")]
    public sealed class PokerModifiers : ScriptableObject
    {
        /// <summary>
        /// Authored pairing of a combination with an ace count, exposed through Aces.
        /// </summary>
        [Serializable]
        private struct AcePerComb
        {
            public PokerCombination combination;
            public int num;
        }

        [Serializable]
        private struct ModifierEntry
        {
            [Tooltip("Combination this multiplier applies to.")]
            public PokerCombination combination;

            /// <summary>
            /// Min only clamps the value in the Inspector; the code does not clamp it at runtime.
            /// </summary>
            [Tooltip("Score multiplier applied when this combination is detected.")]
            [Min(0f)]
            public double multiplier;
        }

        [Tooltip("Multiplier applied per poker combination kind.")]
        [SerializeField]
        private List<ModifierEntry> _entries = new();

        [SerializeField]
        private List<AcePerComb> _aces = new();

        /// <summary>Combination -> multiplier lookup containing all authored entries.</summary>
        public IReadOnlyDictionary<PokerCombination, double> Modifiers { get; private set; } = new Dictionary<PokerCombination, double>();
        /// <summary>Combination -> ace count lookup containing all authored entries.</summary>
        public IReadOnlyDictionary<PokerCombination, int> Aces { get; private set; } = new Dictionary<PokerCombination, int>();
        
        private void OnEnable()
        {
            Dictionary<PokerCombination, double> table = new Dictionary<PokerCombination, double>(_entries.Count);
            // A combination listed twice keeps the last multiplier; a combination not listed has
            // no key, so callers must use TryGetValue.
            foreach (ModifierEntry entry in _entries)
                table[entry.combination] = entry.multiplier;
            // The table is swapped in only after it is fully built, so readers never see a
            // half-filled dictionary.
            Modifiers = table;

            var aceTable = new Dictionary<PokerCombination, int>(_aces.Count);
            // Same rule as the multiplier table: last duplicate wins, absent combinations have no
            // entry.
            foreach (var entry in _aces)
                aceTable[entry.combination] = entry.num;
            Aces = aceTable;
        }
        
        /// <summary>
        /// Public tuning values read elsewhere; this class does not use them itself.
        /// </summary>
        public double ScaleCoeff;
        public double SumCoeff;
        public double CountPunish;
    }
}
