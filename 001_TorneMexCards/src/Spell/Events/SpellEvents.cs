using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Spell.Data;
using FMODUnity;
using UnityEngine;
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.Cards.Spell.Events
{
    public sealed class SpellCardAddedSignal
    {
        public SpellCardAddedSignal(SpellCardSO spellCard)
        {
            SpellCard = spellCard;
        }

        public SpellCardSO SpellCard { get; }
    }

    public sealed class SpellCardDiscardedSignal
    {
        public SpellCardDiscardedSignal(SpellCardSO spellCard)
        {
            SpellCard = spellCard;
        }

        public SpellCardSO SpellCard { get; }
    }

    public sealed class SpellCardDrawnSignal
    {
        public SpellCardDrawnSignal(SpellCardSO spellCard)
        {
            SpellCard = spellCard;
        }

        public SpellCardSO SpellCard { get; }
    }

    /// <summary>
    /// Fired when the active spell is cast. Carries the aim point plus the components held in
    /// the poker slot. The spell card is always present; the poker cards may be absent.
    /// </summary>
    public sealed class SpellCardPlayedSignal
    {
        public SpellCardPlayedSignal(
            SpellCardSO spellCard,
            PokerCardSO[] pokerCards,
            float3 playedAt)
        {
            SpellCard = spellCard;
            PokerCards = pokerCards;
            PlayedAt = playedAt;
        }

        public SpellCardSO SpellCard { get; }

        /// <summary>Components in the poker slot, or empty when the slot holds none.</summary>
        public PokerCardSO[] PokerCards { get; }

        /// <summary>Aim point. Used directly by Projectile and Instant deliveries.</summary>
        public float3 PlayedAt { get; }
    }

    /// <summary>Tells the spell presentation to stop an ECS-owned persistent zone/AoE effect.</summary>
    public sealed class SpellPersistentAoeEndedSignal
    {
        public SpellPersistentAoeEndedSignal(Entity zone)
        {
            Zone = zone;
        }

        public Entity Zone { get; }
    }

    /// <summary>Tells the spell presentation that an ECS-owned persistent zone/AoE effect began.</summary>
    public sealed class SpellPersistentAoeStartedSignal
    {
        public SpellPersistentAoeStartedSignal(Entity zone, Vector3 origin, EventReference sfx, string sourceLabel)
        {
            Zone = zone;
            Origin = origin;
            Sfx = sfx;
            SourceLabel = sourceLabel;
        }

        public Entity Zone { get; }
        public Vector3 Origin { get; }

        /// <summary>Looping effect SFX owned by the presentation until <see cref="SpellPersistentAoeEndedSignal" />.</summary>
        public EventReference Sfx { get; }

        /// <summary>Player-readable maintenance source, e.g. "Fireball" or "Petrol". Empty when unknown.</summary>
        public string SourceLabel { get; }
    }

    /// <summary>Presentation-side request to play a one-shot FMOD event from an ECS AudioEvents buffer.</summary>
    public sealed class SpellSfxOneShotSignal
    {
        public SpellSfxOneShotSignal(Vector3 position, GameObject followTarget, EventReference sfx, string sourceLabel)
        {
            Position = position;
            FollowTarget = followTarget;
            Sfx = sfx;
            SourceLabel = sourceLabel;
        }

        public Vector3 Position { get; }

        /// <summary>Optional mono owner used for ATTRIBUTES_3D updates. Null is allowed for targetless casts.</summary>
        public GameObject FollowTarget { get; }
        public EventReference Sfx { get; }
        public string SourceLabel { get; }
    }
}
