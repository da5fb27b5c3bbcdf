/*
 * Defines a spell card asset that holds its display and compendium text, unlock default, element,
 * rarity, strength values, VFX and FMOD audio references, and a list of SpellEffect configs. Play
 * is the cast entry point: it takes an ECS command buffer, the entity manager, aim and player
 * positions and the hand strength, and sends one SpellEffectEntityFactory request for each root
 * effect. Effects that appear in any effect's OnHitEffectIndices are left out at cast. OnDisable
 * releases each effect's cached blob.
 */
using System;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Shared;
using TorneMex.Core.Events;
using TorneMex.Core.Save;
using FMODUnity;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Properties;
using UnityEngine;

namespace TorneMex.Cards.Spell.Data
{
    [CreateAssetMenu(menuName = "DMH/Cards/Card Definition")]
    public sealed class SpellCardSO : CardSO, ISaveIdentifiable
    {
        [Header("Card Info")]
        [SerializeField]
        [Tooltip("Stable persistence key. Used by UnlocksModule + UnlockCardRewardSO. Falls back to asset name when empty.")]
        private string _cardId = "";

        [CreateProperty]
        [field: SerializeField]
        public string CardName { get; private set; } = "Unnamed Card";

        [CreateProperty]
        [field: SerializeField, TextArea]
        public string Description { get; private set; } = "";

        [field: SerializeField, TextArea(2, 5)]
        [field: Tooltip("Flavor text shown in the compendium detail panel when discovered.")]
        public string Lore { get; private set; } = "";

        [field: SerializeField]
        [field: Tooltip("Hint shown on the locked silhouette tile.")]
        public string UnlockHint { get; private set; } = "—";

        [field: SerializeField]
        [field: Tooltip("Where the card was first encountered. Free-form display string.")]
        public string FirstFoundLabel { get; private set; } = "Wave —";

        [field: SerializeField]
        [field: Tooltip("If true, the card is unlocked from a fresh save (no run required).")]
        public bool UnlockedByDefault { get; private set; }

        /// <summary>Logical card id. Stable across save-data migrations.</summary>
        public string CardId => string.IsNullOrEmpty(_cardId) ? name : _cardId;
        /// <summary>
        /// The save key follows CardId, so a card with an empty _cardId is saved under its asset
        /// name, and renaming that asset changes its key.
        /// </summary>
        public string SaveId => CardId;

        [Header("Compendium Metadata")]
        [field: SerializeField]
        public SpellElement Element { get; private set; }

        [field: SerializeField]
        public SpellRarity Rarity { get; private set; }

        [Header("Strength — used by hand evaluation")]
        [field: SerializeField]
        public double BaseStrength { get; private set; } = 1;

        [field: SerializeField]
        public double ScaleStrength { get; private set; } = 1;

        [Header("Visual")]
        [SerializeField]
        private GameObject _vfxPrefab;

        [Header("Audio")]
        [SerializeField]
        private EventReference _sfxOnPlay;

        [SerializeField]
        private EventReference _sfxOnHit;

        [CreateProperty]
        [field: SerializeField]
        public Sprite CardArt { get; private set; }

        public EventReference SfxOnPlay => _sfxOnPlay;
        public EventReference SfxOnHit => _sfxOnHit;

        /// <summary>
        /// Visual prefab of this card, played through CardVfxPool.
        /// </summary>
        public GameObject CardVfxPrefab => _vfxPrefab;

        [Header("Effects")]
        [SerializeField]
        private SpellEffect[] _effects = Array.Empty<SpellEffect>();

        /// <summary>
        /// All spell effects, initial and chained. An effect listed in another effect's
        /// OnHitEffectIndices is chained; the others are spawned at cast.
        /// </summary>
        public ReadOnlySpan<SpellEffect> Effects => _effects;

        /// <summary>
        /// DisposeBlob does nothing when no blob exists, so repeated disables are harmless, and the
        /// next GetOrCreateBlob call builds a fresh blob.
        /// </summary>
        private void OnDisable()
        {
            foreach (SpellEffect effect in _effects)
            {
                effect.DisposeBlob();
            }
        }

        public void Play(
            EntityCommandBuffer ecb,
            EntityManager      em,
            float3             aimPoint,
            float3             playerPos,
            SignalBus          signalBus,
            float              handStrength = 1f)
        {
            // Chained effects are spawned by their parents, not at cast.
            var chained = new System.Collections.Generic.HashSet<int>();
            // The first pass collects every index named by any effect, including an effect that
            // names itself, before any spawning happens. The set also merges duplicate indices.
            foreach (SpellEffect effect in _effects)
            {
                foreach (int index in effect.OnHitEffectIndices)
                {
                    chained.Add(index);
                }
            }

            // For example, with effects [A, B, C] and A listing {2}, A and B spawn at cast and C
            // spawns only from A's hits. An index beyond the array never matches anything.
            for (int i = 0; i < _effects.Length; i++)
            {
                if (chained.Contains(i))
                {
                    continue;
                }

                SpellEffect effect = _effects[i];
                (float3 spawnPoint, float3 direction) = effect.ResolveSpawn(aimPoint, playerPos);

                // The card passes itself and the hand strength to the factory. Callers that omit
                // handStrength get 1.
                SpellEffectEntityFactory.CreateRequest(
                    ecb, em, effect, this, spawnPoint, direction, handStrength, signalBus);
            }
        }
    }
}
