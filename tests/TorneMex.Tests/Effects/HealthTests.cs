/*
 * Fills PendingDamage and PendingHeal buffers by hand and steps EcsScene to check how the health
 * systems resolve them. Damage is summed and applied before heals, health clamps to 0 and Max, and
 * deaths are tagged. Dead enemies are despawned with a death event, and the player's health is
 * pushed to the bus and the Health service. Numbers drains the static DamageNumberStream, so each
 * check sees only new events.
 */
using System.Collections.Generic;
using TorneMex.ECS.Components.Constants;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Health;
using TorneMex.Tests.ECS;
using Unity.Entities;
using Unity.Mathematics;
using Xunit;
using static TorneMex.Tests.Effects.EffectsKit;

namespace TorneMex.Tests.Effects
{
    public class HealthTests
    {
        private readonly EcsScene _s = new();

        private void Hurt(Entity e, params float[] amounts)
        {
            // Each amount becomes its own PendingDamage entry, so one call queues several hits for
            // the same frame.
            foreach (float a in amounts) _s.Buffer<PendingDamage>(e).Add(new PendingDamage { Amount = a });
        }

        private void Heal(Entity e, params float[] amounts)
        {
            foreach (float a in amounts) _s.Buffer<PendingHeal>(e).Add(new PendingHeal { Amount = a });
        }

        private static List<DamageNumberEvent> Numbers()
        {
            // Empties the stream as it reads, so a later call returns only events raised since the
            // last one.
            var list = new List<DamageNumberEvent>();
            while (DamageNumberStream.TryDequeue(out var ev)) list.Add(ev);
            return list;
        }

        [Fact]
        public void DamageIsSummedClampedAtZeroMarksDeadAndShowsNumbersForEnemiesOnly()
        {
            Entity enemy = _s.Still(new float3(8, 0, 0));
            Hurt(enemy, 4, 3);
            Hurt(_s.Player, 5);
            _s.Step();

            // 10 − (4 + 3).
            Assert.Equal(3, _s.Hp(enemy));
            Assert.Equal(95, _s.Hp(_s.Player));
            Assert.Empty(_s.Items<PendingDamage>(enemy));
            Assert.False(_s.Dead(enemy));
            DamageNumberEvent number = Assert.Single(Numbers());
            // The enemy gets one number for the frame, carrying the summed 7 at its position; the
            // player's 5 produced none.
            Assert.Equal((7f, new float3(8, 0, 0)), (number.Amount, number.Position));

            Hurt(_s.Player, 250);
            _s.Step();
            // 95 − 250 clamps to 0 instead of going negative.
            Assert.Equal(0, _s.Hp(_s.Player));
            Assert.True(_s.Dead(_s.Player));
            Assert.Empty(Numbers());
        }

        [Fact]
        public void HealsApplyAfterThisFramesDamageAndStopAtMax()
        {
            Hurt(_s.Player, 30);
            Heal(_s.Player, 15, 10);
            _s.Step();
            // Damage first gives 70, then 15 + 10 makes 95. Heals first would cap at 100 and end
            // at 70.
            Assert.Equal(95, _s.Hp(_s.Player));

            Heal(_s.Player, 50);
            _s.Step();
            // 95 + 50 stops at Max 100.
            Assert.Equal(100, _s.Hp(_s.Player));
        }

        [Fact]
        public void DeadEnemiesLeaveADeathEventAndAreDespawnedAtTheEndOfTheFrame()
        {
            Entity dying = _s.Still(new float3(8, 0, 0)), living = _s.Still(new float3(-8, 0, 0));
            Hurt(dying, 10);
            Hurt(_s.Player, 100);
            _s.Step();

            PendingEnemyDeathEvent death = Assert.Single(_s.Items<PendingEnemyDeathEvent>(_s.Singleton));
            // Position and EnemyId are taken from the dying enemy.
            Assert.Equal((new float3(8, 0, 0), EcsScene.EnemyId), (death.Position, death.EnemyId.ToString()));
            Assert.False(_s.Em.Exists(dying));
            Assert.True(_s.Em.Exists(living));
            // Only enemies are despawned: the dead player stays.
            Assert.True(_s.Em.Exists(_s.Player));
        }

        [Fact]
        public void PlayerHealthIsPublishedOnTheBusEachFrameWithIsAliveFromTheDeadTag()
        {
            var events = new List<PlayerHealthChangedEvent>();
            _s.Bus.Subscribe<PlayerHealthChangedEvent>(events.Add);
            int died = 0;
            _s.Health.OnDied += () => died++;

            _s.Step(2);
            // One event per frame, even with no change in health.
            Assert.Equal(2, events.Count);
            Assert.Equal((100f, 100f, true), (events[1].CurrentHealth, events[1].MaxHealth, events[1].IsAlive));
            Assert.False(_s.Health.IsDead);

            Hurt(_s.Player, 40);
            _s.Step();
            Assert.Equal((60f, true), (events[2].CurrentHealth, events[2].IsAlive));
            Assert.Equal(60, _s.Health.Current);

            Hurt(_s.Player, 60);
            _s.Step(2);
            // events[4], the second frame after the kill, reports 0 and not alive, while OnDied
            // has fired only once.
            Assert.Equal((0f, false), (events[4].CurrentHealth, events[4].IsAlive));
            Assert.Equal(1, died);
        }

        /// <summary>A dead target is skipped by every job: its queued damage and heals stay, deliveries pass it by,
        /// its status timers stop and burn does not tick.</summary>
        [Fact]
        public void DeadTargetsAreSkipped()
        {
            // This enemy is 1.9 from the origin, inside the radius 2 Aoe cast at float3.zero, so
            // it shows the Aoe did land.
            Entity witness = _s.Still(new float3(0, 0, 1.9f));
            _s.Em.SetComponentEnabled<DeadTag>(_s.Player, true);
            Hurt(_s.Player, 5);
            Heal(_s.Player, 5);
            _s.Em.SetComponentEnabled<BurningTag>(_s.Player, true);
            // If it ticked, this burn would deal 3 every 0.1 s over the four 0.25 s frames.
            _s.Set(_s.Player, new BurnState { DamagePerTick = 3, TickInterval = 0.1f, RemainingDuration = 1 });
            _s.Cast(Card(new EffectBlob { Delivery = DeliveryType.Aoe, Target = TargetType.All, Statuses = StatusFlags.Damage | StatusFlags.Slow, Damage = 7, Radius = 2, SlowDuration = 1 }), float3.zero);

            _s.Step(4, 0.25f);

            // The witness took 10 − 7 and is slowed, while the dead player took neither.
            Assert.Equal((3f, true), (_s.Hp(witness), _s.On<SlowedTag>(witness)));
            Assert.Equal(100, _s.Hp(_s.Player));
            // Only the queued 5 remains: the Aoe's 7 was never added and nothing was drained.
            Assert.Equal(new[] { 5f }, System.Array.ConvertAll(_s.Items<PendingDamage>(_s.Player), d => d.Amount));
            Assert.Single(_s.Items<PendingHeal>(_s.Player));
            // RemainingDuration is unchanged after 1 s of frames.
            Assert.Equal(1f, _s.Get<BurnState>(_s.Player).RemainingDuration);
            Assert.False(_s.On<SlowedTag>(_s.Player));
        }
    }
}
