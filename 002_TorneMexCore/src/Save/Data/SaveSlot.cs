/*
 * Validated, immutable slot name compared by exact ordinal string match, with a shared "default"
 * instance.
 */
using System;
using System.IO;

namespace TorneMex.Core.Save.Data
{
    /// <summary>
    /// A named save profile that isolates meta-progress across playthroughs.
    /// </summary>
    public readonly struct SaveSlot : IEquatable<SaveSlot>
    {
        private static readonly char[] InvalidChars = Path.GetInvalidFileNameChars();

        public static readonly SaveSlot Default = new("default");

        public string Id { get; }

        public SaveSlot(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("Save slot id cannot be empty.", nameof(id));
            }

            // Rejects characters invalid in file names, such as a slash, plus any "..", so "a..b"
            // fails too.
            if (id.IndexOfAny(InvalidChars) >= 0 || id.Contains(".."))
            {
                throw new ArgumentException($"Save slot id '{id}' contains invalid characters.", nameof(id));
            }

            Id = id;
        }

        /// <summary>
        /// Ordinal comparison, so "Default" and "default" are different slots.
        /// </summary>
        public bool Equals(SaveSlot other) => string.Equals(Id, other.Id, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is SaveSlot other && Equals(other);

        /// <summary>
        /// A default(SaveSlot) skips the constructor and has a null Id, which hashes to 0 and
        /// prints as an empty string.
        /// </summary>
        public override int GetHashCode() => Id?.GetHashCode(StringComparison.Ordinal) ?? 0;

        public override string ToString() => Id ?? string.Empty;

        public static bool operator ==(SaveSlot a, SaveSlot b) => a.Equals(b);
        public static bool operator !=(SaveSlot a, SaveSlot b) => !a.Equals(b);
    }
}
