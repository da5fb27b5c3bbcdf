/*
 * Covers the XP chain in EcsScene. An enemy death leaves a PendingEnemyDeathEvent, which becomes
 * an XP orb at the death position. The orb's value comes from the enemy's reward entry or the
 * registry default. Orbs inside the magnet radius are pulled toward the player, and orbs the
 * player touches are collected into PendingXpCollection on the singleton. Tests kill an enemy with
 * an Aoe, queue death events by hand, or place orbs from the prefab with Orb.
 */
using System.Linq;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Components.Xp;
using TorneMex.Game.Bridges.Enemy;
using TorneMex.Tests.ECS;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;
using static TorneMex.Tests.Effects.EffectsKit;

namespace TorneMex.Tests.Effects
{
    public class XpTests
    {
        private readonly EcsScene _s = new();

        private Entity[] Orbs() => _s.With<XpOrbTag>();

        private Entity Orb(float3 at, int value)
        {
            // Copies the orb prefab and overrides its position and value, so the magnet test needs
            // no death.
            Entity orb = _s.Em.Instantiate(_s.OrbPrefab);
            _s.SetPos(orb, at);
            _s.Set(orb, new XpOrbValue { Value = value });
            return orb;
        }

        [Fact]
        public void TenHpEnemyKilledByATwelveDamageAoeDropsOneOrbThatThePlayerCollects()
        {
            new GameObject("EnemyEvents").AddComponent<EnemyEventBroadcastBridge>().Construct(_s.Bus);
            float3 at = new(6, 0, 0);
            Entity enemy = _s.Still(at);

            _s.Cast(Card(new EffectBlob { Delivery = DeliveryType.Aoe, Target = TargetType.Enemy, Statuses = StatusFlags.Damage, Damage = 12, Radius = 7 }), new float3(0, 0, 9));
            _s.Step(2);
            // Two frames in, the damage is not yet applied; the third frame kills the enemy.
            Assert.Equal(EcsScene.EnemyHealth, _s.Hp(enemy));
            _s.Step();

            Assert.False(_s.Em.Exists(enemy));
            Entity orb = Assert.Single(Orbs());
            Assert.Equal(at, _s.Pos(orb));
            Assert.Equal(EcsScene.EnemyXp, _s.Get<XpOrbValue>(orb).Value);
            _s.Step(3);
            // The orb stays uncollected while the player is 6 units away.
            Assert.Single(Orbs());
            Assert.Empty(_s.Items<PendingXpCollection>(_s.Singleton));

            // Moving the player onto the orb collects it on the next frame.
            _s.SetPos(_s.Player, at);
            _s.Step();
            Assert.Empty(Orbs());
            Assert.Equal(new[] { EcsScene.EnemyXp }, _s.Items<PendingXpCollection>(_s.Singleton).Select(x => x.Amount));
        }

        [Fact]
        public void OrbValueComesFromTheRewardEntryElseTheDefaultAndNoOrbForNone()
        {
            var deaths = _s.Buffer<PendingEnemyDeathEvent>(_s.Singleton);
            deaths.Add(new PendingEnemyDeathEvent { Position = new float3(10, 0, 0), EnemyId = EcsScene.EnemyId });
            // "ghost" has no reward entry, so this orb takes DefaultXp.
            deaths.Add(new PendingEnemyDeathEvent { Position = new float3(0, 0, 10), EnemyId = "ghost" });
            _s.Step();
            // Clears the handled events so the next step sees only the one added below.
            deaths.Clear();

            var orbs = Orbs().ToDictionary(o => _s.Pos(o), o => _s.Get<XpOrbValue>(o).Value);
            Assert.Equal(2, orbs.Count);
            Assert.Equal(EcsScene.EnemyXp, orbs[new float3(10, 0, 0)]);
            Assert.Equal(EcsScene.DefaultXp, orbs[new float3(0, 0, 10)]);

            var config = _s.Get<XpOrbConfig>(_s.XpRegistry);
            // With a default of zero, an enemy with no reward entry drops no orb.
            config.DefaultXpReward = 0;
            _s.Set(_s.XpRegistry, config);
            deaths.Add(new PendingEnemyDeathEvent { Position = new float3(-10, 0, 0), EnemyId = "ghost" });
            _s.Step();
            // Only the two earlier orbs remain.
            Assert.Equal(2, Orbs().Length);
        }

        [Fact]
        public void OrbsInsideTheMagnetRadiusArePulledAndThoseOnThePlayerCollected()
        {
            Entity near = Orb(new float3(2, 0, 0), 4), far = Orb(new float3(0, 0, 5), 5), under = Orb(new float3(0.3f, 0, 0), 6);

            _s.Step(1, 0.05f);

            // near starts 2 units out and moves MagnetSpeed × 0.05 toward the player at the origin
            // in one 0.05 s frame.
            Assert.Equal(2f - EcsScene.MagnetSpeed * 0.05f, _s.Pos(near).x, 4);
            // far, 5 units out, is outside the magnet radius and stays put.
            Assert.Equal(new float3(0, 0, 5), _s.Pos(far));
            // under, 0.3 away, is collected and destroyed this frame, and its value 6 is queued.
            Assert.False(_s.Em.Exists(under));
            Assert.Equal(new[] { 6 }, _s.Items<PendingXpCollection>(_s.Singleton).Select(x => x.Amount));
        }
    }
}
