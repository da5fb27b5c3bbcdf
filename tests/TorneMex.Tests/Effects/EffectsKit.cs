using FMODUnity;
using TorneMex.Cards.Spell.Data;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Status;
using TorneMex.Tests.ECS;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace TorneMex.Tests.Effects
{
    /// <summary>Spell cards as their assets hold them, cast the way SpellCaster does, and enemies that hold still.</summary>
    internal static class EffectsKit
    {
        public static readonly EventReference PlaySfx = EventReference.Find("event:/spell"), HitSfx = EventReference.Find("event:/hit");

        public static SpellEffect Effect(EffectBlob config, params int[] onHit)
        {
            var effect = new SpellEffect().Set("_config", config);
            effect.OnHitEffectIndices = onHit;
            return effect;
        }

        public static SpellCardSO Card(params SpellEffect[] effects) =>
            ScriptableObject.CreateInstance<SpellCardSO>().Set("_effects", effects).Set("_sfxOnPlay", PlaySfx).Set("_sfxOnHit", HitSfx);

        public static SpellCardSO Card(params EffectBlob[] configs) => Card(System.Array.ConvertAll(configs, c => Effect(c)));

        /// <summary>SpellCaster's cast: the card records into the end-of-simulation buffer, from the player's position.</summary>
        public static void Cast(this EcsScene s, SpellCardSO card, float3 aim, float handStrength = 1f)
        {
            var ecb = s.World.GetExistingSystemManaged<EndSimulationEntityCommandBufferSystem>().CreateCommandBuffer();
            card.Play(ecb, s.Em, aim, s.Pos(s.Player), s.Bus, handStrength);
        }

        /// <summary>An enemy whose chase speed is zero, so positions stay where the test puts them.</summary>
        public static Entity Still(this EcsScene s, float3 at)
        {
            var e = s.SpawnEnemy(at);
            s.Set(e, new MoveSpeedData { BaseSpeed = 0f, Multiplier = 1f });
            return e;
        }

        public static float Hp(this EcsScene s, Entity e) => s.Get<HealthData>(e).Current;
        public static bool On<T>(this EcsScene s, Entity e) where T : struct, IEnableableComponent => s.Em.IsComponentEnabled<T>(e);
    }
}
