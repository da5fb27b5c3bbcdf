/*
 * Maps each suit and rank to a poker card front sprite. Designers fill a serialized list of key
 * and sprite pairs; OnEnable copies the entries that have a sprite into a dictionary, and
 * GetSprite rebuilds the same string key from suit and rank to look it up. Keys therefore have to
 * match the pattern BuildKey produces: Hearts with Ten gives card_hearts_10, and Spades with Queen
 * gives card_spades_Q.
 */
using System.Collections.Generic;
using TorneMex.Cards.Poker.Enums;
using UnityEngine;

namespace TorneMex.Cards.Poker.Data
{
    /// <summary>
    /// Centralised lookup table for Poker card fronts.
    /// Sprites are assigned in the Inspector; the lookup is rebuilt on enable.
    /// </summary>
    [CreateAssetMenu(
        fileName = "PokerCardSpriteRegistry",
        menuName = "TorneMex/Card System/Poker Card Sprite Registry")]
    public sealed class PokerCardSpriteRegistry : ScriptableObject
    {
        // ------------------------------------------------------------------ //
        //  Serialised data                                                     //
        // ------------------------------------------------------------------ //

        [SerializeField]
        private List<SpriteEntry> _entries = new List<SpriteEntry>();

        // ------------------------------------------------------------------ //
        //  Public API                                                          //
        // ------------------------------------------------------------------ //

        private Dictionary<string, Sprite> _lookup = new Dictionary<string, Sprite>();

        private const string ArtFolder = "Assets/Art/Cards/Poker";

        private void OnEnable()
        {
            // Build runtime dictionary so GetSprite() is O(1).
            _lookup = new Dictionary<string, Sprite>(_entries.Count);
            foreach (SpriteEntry entry in _entries)
            {
                // Entries without a sprite are skipped, so lookups for them return null; if a key
                // repeats, the last entry's sprite wins.
                if (entry.sprite != null)
                    _lookup[entry.key] = entry.sprite;
            }
        }

        /// <summary>Returns the sprite for the given suit + rank, or null if not assigned.</summary>
        public Sprite GetSprite(Suit suit, Rank rank)
        {
            // TryGetValue leaves found as null when the key is missing, and GetSprite returns that
            // null as is.
            _lookup.TryGetValue(BuildKey(suit, rank), out Sprite found);
            return found;
        }

        // ------------------------------------------------------------------ //
        //  Helpers                                                             //
        // ------------------------------------------------------------------ //

        private static string BuildKey(Suit suit, Rank rank)
            => $"card_{suit.ToString().ToLower()}_{RankToSuffix(rank)}";

        /// <summary>
        /// Ace and the face cards use a letter, and other ranks use their byte value padded to two
        /// digits, so Seven gives 07 and Ten gives 10.
        /// </summary>
        private static string RankToSuffix(Rank rank) => rank switch
        {
            Rank.Ace   => "A",
            Rank.Jack  => "J",
            Rank.Queen => "Q",
            Rank.King  => "K",
            _          => ((byte)rank).ToString("D2"),
        };

        // ------------------------------------------------------------------ //
        //  Inner types                                                         //
        // ------------------------------------------------------------------ //

        [System.Serializable]
        private struct SpriteEntry
        {
            /// <summary>
            /// Must equal a BuildKey result exactly, including case, or its sprite is never found.
            /// </summary>
            public string key;
            public Sprite sprite;
        }
    }
}
