using FMODUnity;
using UnityEngine;

namespace TorneMex.Cards.Audio
{
    /// <summary>
    /// FMOD event map for the Cards app — spell and poker draws,
    /// poker select / deselect, and card play.
    /// </summary>
    [CreateAssetMenu(menuName = "DMH/Cards/Card Audio Config", fileName = "CardAudioConfig")]
    public sealed class CardAudioConfigSO : ScriptableObject
    {
        // ── Spell — 2D one-shots ─────────────────────────────────────────── //

        [SerializeField, Header("Spell — 2D one-shots")]
        private EventReference _spellDraw;

        // ── Poker — 2D one-shots ─────────────────────────────────────────── //

        [SerializeField, Header("Poker — 2D one-shots")]
        private EventReference _pokerDraw;

        /// <summary>
        /// Leaving an event unassigned passes an empty reference to FmodAudio.Play2D when the
        /// matching signal fires.
        /// </summary>
        [SerializeField]
        private EventReference _pokerSelect;

        [SerializeField]
        private EventReference _pokerDeselect;

        // ── Card Play — 2D one-shot ──────────────────────────────────────── //

        [SerializeField, Header("Card Play — 2D one-shot")]
        private EventReference _cardPlay;

        // ── Properties ───────────────────────────────────────────────────── //

        public EventReference SpellDraw    => _spellDraw;
        /// <summary>
        /// Read-only views so services cannot reassign events authored in the asset.
        /// </summary>
        public EventReference PokerDraw    => _pokerDraw;
        public EventReference PokerSelect  => _pokerSelect;
        public EventReference PokerDeselect => _pokerDeselect;
        public EventReference CardPlay     => _cardPlay;
    }
}
