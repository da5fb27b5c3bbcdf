using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Player;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;

namespace TorneMex.Tests.ECS
{
    public class PlayerTests
    {
        [Fact]
        public void MoveInputMovesThePlayerAndPublishesItsPosition()
        {
            var s = new EcsScene();
            // The stick drives the Player/Move control that PlayerInputSystem's own actions read.
            var stick = new InputSystem_Actions().Player.Move;
            stick.SetValue(new Vector2(0.5f, 0f));
            s.Step(30, 0.1f);

            // Half a stick still moves at full speed (the direction is normalized): 5 units/s for 3 s.
            Assert.Equal(new float2(0.5f, 0f), s.Get<PlayerInputData>(s.Singleton).Move);
            Assert.Equal(15f, s.Pos(s.Player).x, 3);
            // Published after movement in the same frame, with no lag.
            Assert.Equal(s.Pos(s.Player), s.Get<PlayerPositionData>(s.Singleton).Value);
            Assert.Equal(0.5f, s.Get<AnimationStateData>(s.Player).Speed01, 5);
            var facing = math.rotate(s.Get<LocalTransform>(s.Player).Rotation, new float3(0f, 0f, 1f));
            Assert.Equal(1f, facing.x, 4);

            // Released: the player stops, keeps its facing, and the animation goes idle.
            stick.SetValue(Vector2.zero);
            s.Step(5, 0.1f);
            Assert.Equal(15f, s.Pos(s.Player).x, 3);
            Assert.Equal(1f, math.rotate(s.Get<LocalTransform>(s.Player).Rotation, new float3(0f, 0f, 1f)).x, 4);
            Assert.Equal(0f, s.Get<AnimationStateData>(s.Player).Speed01);
        }

        [Fact]
        public void EnemyAnimationSpeedFollowsEffectiveSpeed()
        {
            var s = new EcsScene();
            var slow = s.SpawnEnemy(new float3(20f, 0f, 0f));
            var fast = s.SpawnEnemy(new float3(-20f, 0f, 0f));
            s.Set(slow, new MoveSpeedData { BaseSpeed = 2f, Multiplier = 0.5f });
            s.Set(fast, new MoveSpeedData { BaseSpeed = 9f, Multiplier = 1f });
            s.Step();

            // Reference speed 6: 1/6, and anything faster clamps to 1.
            Assert.Equal(1f / 6f, s.Get<AnimationStateData>(slow).Speed01, 5);
            Assert.Equal(1f, s.Get<AnimationStateData>(fast).Speed01);
        }
    }
}
