using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using Unity.Mathematics;
using Xunit;

namespace TorneMex.Tests.ECS
{
    public class EnemyAiTests
    {
        [Fact]
        public void EnemiesChaseOnTheGroundPlaneAndStopToAttackInRange()
        {
            var s = new EcsScene();
            s.PastWarmup();
            var chaser = s.SpawnEnemy(new float3(10f, 3f, 0f));
            var close = s.SpawnEnemy(new float3(0f, 0f, -1.5f));
            s.Step(10, 0.1f);

            // Speed 2 for 1 s toward the player at the origin, on XZ only; at exactly the range it attacks and stays.
            Assert.Equal(8f, s.Pos(chaser).x, 4);
            Assert.Equal((3f, 0f), (s.Pos(chaser).y, s.Pos(chaser).z));
            Assert.Equal(EnemyAIState.Chase, s.Get<EnemyAIStateData>(chaser).Value);
            Assert.Equal(EnemyAIState.Attack, s.Get<EnemyAIStateData>(close).Value);
            Assert.Equal(new float3(0f, 0f, -1.5f), s.Pos(close));

            // The player walks away: the attacker goes back to the chase.
            s.SetPos(s.Player, new float3(0f, 0f, 5f));
            s.Step(1, 0.1f);
            Assert.Equal(EnemyAIState.Chase, s.Get<EnemyAIStateData>(close).Value);
            Assert.Equal(-1.3f, s.Pos(close).z, 4);
        }

        [Fact]
        public void NeighboursAcrossHashCellsPushEachOtherApart()
        {
            var s = new EcsScene();
            s.PastWarmup();
            s.SetPos(s.Player, new float3(2f, 0f, 40f));
            // Cell size 2: x 1.8 and 2.3 fall in different cells, 0.5 apart within the radius of 1.
            var a = s.SpawnEnemy(new float3(1.8f, 0f, 20f));
            var b = s.SpawnEnemy(new float3(2.3f, 0f, 20f));
            var loner = s.SpawnEnemy(new float3(-20f, 0f, 20f));
            var unsocial = s.SpawnEnemy(new float3(2.3f, 0f, 20.2f));
            s.Set(unsocial, new SeparationConfig { Radius = 1f, Weight = 1f, Enabled = false });
            s.Step(1, 0.1f);

            // a: b pushes 0.5 * (1 - 0.5) / 0.5 along -x, and the unsocial one (which pushes, but feels nothing) a little more.
            Assert.True(s.Get<SeparationForce>(a).Value.x < -0.5f);
            Assert.True(s.Get<SeparationForce>(b).Value.x > 0.4f);
            Assert.Equal(float3.zero, s.Get<SeparationForce>(loner).Value);
            Assert.Equal(float3.zero, s.Get<SeparationForce>(unsocial).Value);
            // Pushed apart while both chase the player straight ahead.
            Assert.True(s.Pos(b).x - s.Pos(a).x > 0.5f);
        }

        [Fact]
        public void MeleeContactDamagesThePlayerOncePerCooldown()
        {
            var s = new EcsScene();
            s.PastWarmup();
            s.SpawnEnemy(new float3(1f, 0f, 0f));
            s.Step(1, 0.25f);

            // The hit is queued on the player (played back at the end of the frame), then drained next frame.
            Assert.Equal(new[] { 5f }, System.Array.ConvertAll(s.Items<PendingDamage>(s.Player), d => d.Amount));
            s.Step(3, 0.25f);
            Assert.Equal(95f, s.Get<HealthData>(s.Player).Current);
            Assert.Empty(s.Items<PendingDamage>(s.Player));

            // The 1 s cooldown ends on the fourth frame after the hit.
            s.Step(1, 0.25f);
            Assert.Single(s.Items<PendingDamage>(s.Player));
            s.Step(1, 0.25f);
            Assert.Equal(90f, s.Get<HealthData>(s.Player).Current);
        }

        [Fact]
        public void DeadEnemiesNeitherMoveNorPushNorAttack()
        {
            var s = new EcsScene();
            s.PastWarmup();
            var live = s.SpawnEnemy(new float3(1f, 0f, 0f));
            var dead = s.SpawnEnemy(new float3(1.2f, 0f, 0.5f));
            s.Em.SetComponentEnabled<DeadTag>(dead, true);
            s.Step(1, 0.25f);

            // Only the living enemy hits and nothing pushes it; the dead one is drained where it died.
            Assert.Single(s.Items<PendingDamage>(s.Player));
            Assert.Equal(float3.zero, s.Get<SeparationForce>(live).Value);
            Assert.Equal(new float3(1.2f, 0f, 0.5f), Assert.Single(s.Items<PendingEnemyDeathEvent>(s.Singleton)).Position);
            Assert.False(s.Em.Exists(dead));
        }
    }
}
