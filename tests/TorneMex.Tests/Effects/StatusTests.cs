/*
 * Casts one Aoe carrying five statuses on a single still enemy and steps 0.25 s frames. After each
 * step it checks which status tags are on, the health lost to burn, the move-speed multiplier, the
 * knockback position and the tint written to the material colour. The tint is the enemy's base
 * colour times one factor from the StatusTintConfig singleton, chosen by which statuses are
 * active.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Status;
using TorneMex.Tests.ECS;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Rendering;
using Xunit;
using static TorneMex.Tests.Effects.EffectsKit;

namespace TorneMex.Tests.Effects
{
    public class StatusTests
    {
        private readonly EcsScene _s = new();

        /// <summary>Frames of 0.25 s: the Aoe lands on frame 2, each status counts down from frame 3 and ends on its own
        /// frame (slow and knockback 4, electrified 5, burn 6, oiled 7).</summary>
        [Fact]
        public void StatusesFromAnAoeBurnSlowPushAndTintUntilEachExpires()
        {
            Entity enemy = _s.Still(new float3(2, 0, 0));
            _s.Cast(Card(new EffectBlob
            {
                Delivery = DeliveryType.Aoe, Target = TargetType.Enemy, Radius = 3,
                Statuses = StatusFlags.Burn | StatusFlags.Slow | StatusFlags.Oiled | StatusFlags.Electrified | StatusFlags.Knockback,
                BurnDamagePerTick = 1, BurnTickInterval = 0.25f, BurnDuration = 1, SlowMultiplier = 0.4f, SlowDuration = 0.5f,
                OiledDuration = 1.25f, ElectrifiedDuration = 0.75f, KnockbackForce = 2, KnockbackDuration = 0.5f,
            }), new float3(0, 0, 9));
            StatusTintConfig tints = _s.Get<StatusTintConfig>(_s.TintConfig);
            float4 baseColor = _s.Get<EnemyBaseTintColor>(enemy).Value;
            float4 Tint() => _s.Get<URPMaterialPropertyBaseColor>(enemy).Value;
            // Order: burning, slowed, oiled, electrified, knockbacked.
            bool[] Tags() => new[] { _s.On<BurningTag>(enemy), _s.On<SlowedTag>(enemy), _s.On<OiledTag>(enemy), _s.On<ElectrifiedTag>(enemy), _s.On<KnockbackedTag>(enemy) };

            _s.Step(3, 0.25f);
            Assert.Equal(new[] { true, true, true, true, true }, Tags());
            // One burn tick of 1 has landed.
            Assert.Equal(9, _s.Hp(enemy));
            Assert.Equal(0.4f, _s.Get<MoveSpeedData>(enemy).Multiplier);
            // Knockback has moved the enemy from x 2 to 2.5, away from the origin.
            Assert.Equal(new float3(2.5f, 0, 0), _s.Pos(enemy));
            // With all five statuses on, the burned factor is the one applied.
            Assert.Equal(baseColor * tints.Burned, Tint());

            _s.Step(1, 0.25f);
            Assert.Equal(new[] { true, false, true, true, false }, Tags());
            Assert.Equal((8f, 1f), (_s.Hp(enemy), _s.Get<MoveSpeedData>(enemy).Multiplier));
            // The enemy stays where knockback left it, because its chase speed is zero.
            Assert.Equal(new float3(2.5f, 0, 0), _s.Pos(enemy));

            _s.Step(1, 0.25f);
            Assert.Equal(new[] { true, false, true, false, false }, Tags());
            Assert.Equal(7, _s.Hp(enemy));

            _s.Step(1, 0.25f);
            Assert.Equal(new[] { false, false, true, false, false }, Tags());
            // No tick comes once burn has ended: three ticks in all took it from 10 to 7.
            Assert.Equal(7, _s.Hp(enemy));
            // Oiled is the only status left, so its factor now sets the tint.
            Assert.Equal(baseColor * tints.Oiled, Tint());

            _s.Step(1, 0.25f);
            Assert.Equal(new[] { false, false, false, false, false }, Tags());
            Assert.Equal(baseColor * tints.Base, Tint());
        }
    }
}
