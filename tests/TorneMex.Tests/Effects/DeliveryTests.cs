/*
 * Drives each spell delivery type through EcsScene. A test builds EffectBlob configs, wraps them
 * in a card, casts it with EffectsKit.Cast, steps frames, then reads health, tags and the static
 * audio streams. Enemies come from Still, so they never move and every range check stays exact.
 * Hand strength multiplies the damage and heal each effect deals, so expected health is written as
 * the base amount times that factor.
 */
using System.Collections.Generic;
using System.Linq;
using TorneMex.Cards.Spell.Data;
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Effects.Delivery;
using TorneMex.Tests.ECS;
using Unity.Entities;
using Unity.Mathematics;
using Xunit;
using static TorneMex.Tests.Effects.EffectsKit;

namespace TorneMex.Tests.Effects
{
    public class DeliveryTests
    {
        /// <summary>
        /// The aim point sits 20 units along z. Tests that put enemies near the origin use it to
        /// keep the aim away from them, and the chain, zone and projectile tests place their
        /// enemies as offsets from it.
        /// </summary>
        private static readonly float3 Far = new(0, 0, 20);
        private readonly EcsScene _s = new();

        /// <summary>
        /// Targets enemies unless told otherwise; callers set the shape fields (Radius, LineLength,
        /// chain settings) afterwards.
        /// </summary>
        private static EffectBlob Hit(DeliveryType delivery, float damage, TargetType target = TargetType.Enemy) =>
            new() { Delivery = delivery, Target = target, Statuses = StatusFlags.Damage, Damage = damage };

        [Fact]
        public void AoeReachesOnlyItsTargetTypeWithinItsRadiusScaledByHandStrength()
        {
            // inside at 2.5 and outside at 3.5 sit on either side of the radius 3 set below,
            // measured from the origin and not from the aim at Far.
            Entity inside = _s.Still(new float3(2.5f, 0, 0)), outside = _s.Still(new float3(3.5f, 0, 0));
            // This damage is queued on the player beforehand and drained in the same frames as the
            // Aoe results.
            _s.Buffer<PendingDamage>(_s.Player).Add(new PendingDamage { Amount = 30 });
            EffectBlob enemies = Hit(DeliveryType.Aoe, 4), all = Hit(DeliveryType.Aoe, 0.5f, TargetType.All);
            var players = new EffectBlob { Delivery = DeliveryType.Aoe, Target = TargetType.Player, Statuses = StatusFlags.Heal, HealAmount = 5 };
            enemies.Radius = players.Radius = all.Radius = 3;

            _s.Cast(Card(enemies, players, all), Far, handStrength: 2);
            _s.Step(3);

            // 10 − 4×2 from the enemy Aoe − 0.5×2 from the All Aoe; the heal Aoe reaches only the
            // player.
            Assert.Equal(10 - 8 - 1, _s.Hp(inside));
            Assert.Equal(10, _s.Hp(outside));
            // 100 − 30 queued − 1 from the All Aoe + 5×2 from the player heal.
            Assert.Equal(100 - 30 - 1 + 10, _s.Hp(_s.Player));
            Assert.Empty(_s.With<AoeDeliveryRequest>());
        }

        [Fact]
        public void LineHitsAlongItsLengthWithinItsHalfWidthWhateverTheHeight()
        {
            // The line runs from the origin toward the aim (0,0,10), with length 6 and half-width
            // 1. onLine and above lie on it, since height 5 is ignored. beyond is past its end at
            // z 7, wide is 2 off to the side, and behind sits at z −2.
            Entity onLine = _s.Still(new float3(0.5f, 0, 4)), above = _s.Still(new float3(0, 5, 2)),
                beyond = _s.Still(new float3(0, 0, 7)), wide = _s.Still(new float3(2, 0, 3)), behind = _s.Still(new float3(0, 0, -2));
            EffectBlob line = Hit(DeliveryType.Line, 3), playerLine = Hit(DeliveryType.Line, 2, TargetType.Player);
            (line.LineLength, line.Radius, playerLine.LineLength, playerLine.Radius) = (6, 1, 6, 1);

            _s.Cast(Card(line, playerLine), new float3(0, 0, 10));
            _s.Step(3);

            Assert.Equal(new[] { 7f, 7f, 10f, 10f, 10f }, new[] { onLine, above, beyond, wide, behind }.Select(_s.Hp));
            // The second line targets players and deals 2 to the player at its start.
            Assert.Equal(98, _s.Hp(_s.Player));
        }

        [Fact]
        public void ChainJumpsToTheNearestUnhitEnemyInRangeWithDecayingDamageAndASoundPerJump()
        {
            // Offsets along x from the aim: aside −2.5, a 1, b 3, c 5.5, d 7.5, with chain range
            // 3.
            Entity aside = _s.Still(Far + new float3(-2.5f, 0, 0)), a = _s.Still(Far + new float3(1, 0, 0)),
                b = _s.Still(Far + new float3(3, 0, 0)), c = _s.Still(Far + new float3(5.5f, 0, 0)), d = _s.Still(Far + new float3(7.5f, 0, 0));
            EffectBlob chain = Hit(DeliveryType.Chain, 8);
            (chain.ChainRange, chain.MaxChains, chain.DamageJumpMultiplier) = (3, 3, 0.5f);

            _s.Cast(Card(chain), Far);
            _s.Step(3);

            // a is nearest the aim and takes 8. From a, b at distance 2 wins over aside at 3.5,
            // which is out of range, and takes 4. From b, c at 2.5 takes 2. Those three hits use
            // up MaxChains, so d stays at 10.
            Assert.Equal(new[] { 10f, 2f, 6f, 8f, 10f }, new[] { aside, a, b, c, d }.Select(_s.Hp));
            var bounces = new List<ChainBounceEvent>();
            while (ChainAudioStream.TryDequeue(out var ev)) bounces.Add(ev);
            // There is one bounce sound per hit, at each hit enemy's x, carrying the card's play
            // sound.
            Assert.Equal(new[] { 1f, 3f, 5.5f }, bounces.Select(x => x.WorldPos.x));
            Assert.All(bounces, x => Assert.Equal(PlaySfx.Guid, x.SfxGuid));
        }

        [Fact]
        public void PersistentAoeTicksOnItsIntervalUntilItsLifetimeEndsThenReportsItsEnd()
        {
            Entity enemy = _s.Still(Far + new float3(1, 0, 0));
            EffectBlob zone = Hit(DeliveryType.PersistentAoe, 1);
            (zone.Radius, zone.PersistDuration, zone.TickInterval) = (2, 2, 0.5f);

            _s.Cast(Card(zone), Far, handStrength: 2);
            Entity entity = Assert.Single(_s.With<PersistentAoeDelivery>());
            // 7 frames of 0.25 s reach 1.75 s; each tick deals 1 × hand strength 2.
            _s.Step(7, 0.25f);
            // Ticks at 0.5 s and 1 s have landed (a tick's damage is drained two frames later).
            Assert.Equal(6, _s.Hp(enemy));
            Assert.Empty(_s.Items<PendingPersistentAoeEnded>(_s.Singleton));

            _s.Step(1, 0.25f);
            Assert.False(_s.Em.Exists(entity));
            Assert.Equal(entity, Assert.Single(_s.Items<PendingPersistentAoeEnded>(_s.Singleton)).Zone);
            // The tick of the zone's last frame still lands.
            _s.Step(4, 0.25f);
            // 10 minus four ticks of 2, landing at 0.5, 1, 1.5 and 2 s.
            Assert.Equal(2, _s.Hp(enemy));
        }

        [Fact]
        public void SpellProjectileHitsTheEnemyInReachSpawnsItsOnHitChildWithTheHitsMultiplierAndFizzlesPastItsRange()
        {
            // first lies 3 and second 6 along the +x path from Far. skipped lies 4 along the −x
            // path from −Far, beyond the 2 units that projectile may travel.
            Entity first = _s.Still(Far + new float3(3, 0, 0)), second = _s.Still(Far + new float3(6, 0, 0));
            Entity skipped = _s.Still(-Far + new float3(-4, 0, 0));
            EffectBlob line = Hit(DeliveryType.Line, 1);
            (line.LineLength, line.Radius) = (5, 0.5f);
            SpellEffect Projectile(float maxDistance, params int[] onHit)
            {
                var effect = Effect(Hit(DeliveryType.Projectile, 2), onHit);
                (effect.ProjectileHitRadius, effect.ProjectileMaxDistance, effect.ProjectileLifetime) = (1.2f, maxDistance, 5);
                return effect;
            }
            // On-hit index 1 points at the card's second effect, the Line.
            _s.Cast(Card(Projectile(10, 1), Effect(line)), Far, handStrength: 3);
            _s.Cast(Card(Projectile(2)), -Far);
            // The game casts projectiles at the aim point with no heading; here they fly along x, 1 unit a frame.
            foreach (Entity p in _s.With<SpellProjectileTag>())
                _s.Set(p, new ProjectileMovementData { Direction = new float3(_s.Pos(p).z > 0 ? 1 : -1, 0, 0), Speed = 10 });

            // Six frames move each projectile 6 units, which is under range 10 and, at 0.6 s,
            // under lifetime 5. So the first projectile can only have ended on its hit.
            _s.Step(6, 0.1f);

            Assert.Empty(_s.With<SpellProjectileTag>());
            // Projectile 2 × 3 plus the child Line's 1 × 3. That Line also reaches second, 3 units
            // further along the path and inside its length 5.
            Assert.Equal(10 - 2 * 3 - 1 * 3, _s.Hp(first));
            Assert.Equal(10 - 1 * 3, _s.Hp(second));
            Assert.Equal(10, _s.Hp(skipped));
            // Only the first projectile hits, so there is exactly one hit sound, at first's
            // position, with the card's hit sound.
            Assert.True(SpellHitAudioStream.TryDequeue(out var hit));
            Assert.Equal((Far + new float3(3, 0, 0), HitSfx.Guid), (hit.Position, hit.HitSfxGuid));
            Assert.False(SpellHitAudioStream.TryDequeue(out _));
        }
    }
}
