/*
 * Stores unlocked card and character ids as two string lists in a save module. Lookups and unlocks
 * reject null or empty ids, and unlocking an id already present leaves the list unchanged and
 * returns false.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Scripting;

namespace TorneMex.Core.Save.Modules
{
    /// <summary>
    /// Tracks which cards and characters are unlocked. Additive only — never
    /// removes an entry. This module only stores mutable unlock state.
    /// </summary>
    public sealed class UnlocksModule : SaveModule<UnlocksModule.UnlocksData>
    {
        [Preserve] public UnlocksModule() { }

        public sealed class UnlocksData
        {
            /// <summary>
            /// Serialized by the base through JToken.FromObject, so these property names become the
            /// JSON keys.
            /// </summary>
            public List<string> UnlockedCards { get; set; } = new();
            public List<string> UnlockedCharacters { get; set; } = new();
        }

        public override string ModuleId => "unlocks";

        /// <summary>
        /// Each access returns the current stored list itself, not a copy, so a held reference
        /// reflects later unlocks but not a reset or load, which replaces Data.
        /// </summary>
        public IReadOnlyList<string> UnlockedCards => Data.UnlockedCards;
        public IReadOnlyList<string> UnlockedCharacters => Data.UnlockedCharacters;

        public bool IsCardUnlocked(string cardId)
        {
            return Contains(Data.UnlockedCards, cardId);
        }

        public bool IsCharacterUnlocked(string characterId)
        {
            return Contains(Data.UnlockedCharacters, characterId);
        }

        /// <summary>Unlocks a card. Returns true on first unlock.</summary>
        public bool UnlockCard(string cardId)
        {
            Validate(cardId, nameof(cardId));
            return AddIfMissing(Data.UnlockedCards, cardId);
        }

        /// <summary>Unlocks a character. Returns true on first unlock.</summary>
        public bool UnlockCharacter(string characterId)
        {
            Validate(characterId, nameof(characterId));
            return AddIfMissing(Data.UnlockedCharacters, characterId);
        }

        private static bool Contains(List<string> list, string id)
        {
            // Failing validation throws with the parameter name "id" rather than the public
            // method's own parameter name.
            Validate(id, nameof(id));
            return list.Contains(id);
        }

        private static bool AddIfMissing(List<string> list, string id)
        {
            // The linear search keeps entries unique; an id is never removed once added.
            if (list.Contains(id))
            {
                return false;
            }

            list.Add(id);
            return true;
        }

        private static void Validate(string id, string paramName)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Id required.", paramName);
            }
        }
    }
}
