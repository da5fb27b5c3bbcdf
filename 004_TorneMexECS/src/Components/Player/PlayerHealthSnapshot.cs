using Unity.Burst;

namespace TorneMex.ECS.Components.Player
{
    /// <summary>
    /// Burst-safe mirror of player HP.
    /// Holds a read-only snapshot of Current / Max / IsDead.
    /// </summary>
    public struct PlayerHealthSnapshot
    {
        public float Current;
        public float Max;
        public bool IsDead;
        /// <summary>
        /// A default snapshot has IsValid false; check it before trusting the other fields.
        /// </summary>
        public bool IsValid;

        /// <summary>
        /// Keyed by this type, so there is one slot that Burst code can read.
        /// </summary>
        public static readonly SharedStatic<PlayerHealthSnapshot> Shared =
            SharedStatic<PlayerHealthSnapshot>.GetOrCreate<PlayerHealthSnapshot>();
    }
}
