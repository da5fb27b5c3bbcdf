/*
 * Exercises InputReader against simulated Player actions from the generated InputSystem_Actions
 * class. The reader maps each action's started, performed and canceled phases to C# events.
 * SetPlayerEnabled switches the map on and off and cancels a held action when turning it off.
 * Destroying the asset removes its callbacks.
 */
using System.Collections.Generic;
using TorneMex.Core.Input;
using UnityEngine;
using Xunit;

namespace TorneMex.Tests.Core
{
    public class InputReaderTests : CoreTest
    {
        // The player's devices: every copy of the generated class reads the same controls.
        private readonly InputSystem_Actions.PlayerActions _device = new InputSystem_Actions().Player;

        [Fact]
        public void ReaderRaisesItsEventsFromThePlayerMap()
        {
            var reader = ScriptableObject.CreateInstance<InputReader>();
            var log = new List<string>();
            reader.MoveInput += v => log.Add($"move {v.x},{v.y}");
            reader.LookInput += v => log.Add($"look {v.x}");
            reader.JumpInput += () => log.Add("jump");
            reader.SprintInput += on => log.Add($"sprint {on}");
            reader.SlowMoInput += on => log.Add($"slowmo {on}");

            // Setting a move value raises started and performed, both with (1,0). Returning to
            // zero raises canceled with (0,0).
            _device.Move.SetValue(new Vector2(1, 0));
            _device.Move.SetValue(Vector2.zero);
            // Look is never set back to zero, so only its started and performed entries appear.
            _device.Look.SetValue(new Vector2(0.5f, 0));
            // Jump is logged once per press, and its release adds nothing.
            _device.Jump.Press();
            _device.Jump.Release();
            _device.SlowMo.Press();
            _device.SlowMo.Release();
            // Attack has no event on the reader, so the log still ends with the slow-mo release.
            _device.Attack.Press();

            // Value actions report on started, performed and canceled alike.
            Assert.Equal(new[] { "move 1,0", "move 1,0", "move 0,0", "look 0.5", "look 0.5", "jump", "slowmo True", "slowmo False" }, log);
        }

        [Fact]
        public void SprintHoldsOnlyWhilePerformedAndDisablingCancelsAHeldSlowMo()
        {
            var reader = ScriptableObject.CreateInstance<InputReader>();
            var sprint = new List<bool>();
            var slowMo = new List<bool>();
            int jumps = 0;
            reader.SprintInput += sprint.Add;
            reader.SlowMoInput += slowMo.Add;
            reader.JumpInput += () => jumps++;

            // Sprint reports false on started and canceled and true only on performed, giving
            // false, true, false for one press and release.
            _device.Sprint.Press();
            _device.Sprint.Release();
            Assert.Equal(new[] { false, true, false }, sprint);

            _device.SlowMo.Press();
            // Disabling the map while slow-mo is held cancels it, which raises false with no
            // release.
            reader.SetPlayerEnabled(false);
            // Jumps made while the map is disabled are not counted.
            _device.Jump.Press();
            _device.Jump.Release();
            Assert.Equal(new[] { true, false }, slowMo);
            Assert.Equal(0, jumps);

            reader.SetPlayerEnabled(true);
            _device.Jump.Press();
            _device.Jump.Release();
            Assert.Equal(1, jumps);

            // Once the asset is disabled its callbacks are gone.
            Object.Destroy(reader);
            FrameRunner.Step();
            _device.Jump.Press();
            Assert.Equal(1, jumps);
        }
    }
}
