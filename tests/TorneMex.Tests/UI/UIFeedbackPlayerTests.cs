/*
 * Tests for UIFeedbackPlayer, which turns a UIFeedback asset's USS class on or off at a descendant
 * named by the asset, or at the host when the name is empty. Feedback builds such an asset with
 * class is-hot through its serialized field names. The one-shot tests run frames through
 * FrameRunner at time scale 0 to compare unscaled and scaled reverting.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TorneMex.UI.Core.Feedback;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace TorneMex.Tests.UI
{
    public class UIFeedbackPlayerTests
    {
        private readonly VisualElement _host;
        private readonly VisualElement _glow = new() { name = "glow" };
        private readonly UIFeedbackPlayer _player;

        public UIFeedbackPlayerTests()
        {
            FrameRunner.Reset();
            _host = UiKit.NewRoot();
            _host.Add(new VisualElement());
            // The glow element sits two levels down, so the lookup has to search deeper than the
            // host's direct children.
            _host[0].Add(_glow);
            _player = new UIFeedbackPlayer(_host);
        }

        private static UIFeedback Feedback(string target, float seconds = 0f, bool unscaled = true) =>
            ScriptableObject.CreateInstance<UIFeedback>().Set("_ussClass", "is-hot").Set("_targetElementName", target)
                .Set("_autoRevertSeconds", seconds).Set("_useUnscaledTime", unscaled);

        [Fact]
        public void Set_turns_the_class_on_and_off_on_the_named_target_or_the_host()
        {
            _player.Set(Feedback("glow"), true);
            Assert.True(_glow.ClassListContains("is-hot"));
            _player.Set(Feedback("glow"), false);
            Assert.False(_glow.ClassListContains("is-hot"));

            _player.Set(Feedback(""), true);
            Assert.True(_host.ClassListContains("is-hot"));
        }

        [Fact]
        public void PlayOneShotAsync_reverts_after_its_time_unscaled_or_scaled()
        {
            Time.timeScale = 0f;
            _player.PlayOneShotAsync(Feedback("glow", 0.5f)).Forget();
            // 20 frames of 0.02 s make 0.4 s, short of 0.5, so the class is still on; 10 more
            // reach 0.6 s and it is reverted.
            FrameRunner.Run(20, 0.02f);
            Assert.True(_glow.ClassListContains("is-hot"));
            FrameRunner.Run(10, 0.02f);
            Assert.False(_glow.ClassListContains("is-hot"));

            // Scaled time stands still while paused; cancelling still reverts.
            var cts = new CancellationTokenSource();
            _player.PlayOneShotAsync(Feedback("glow", 0.5f, unscaled: false), cts.Token).Forget();
            // 60 frames make 1.2 s of unscaled time, but scaled time stays at 0, so the class
            // stays on.
            FrameRunner.Run(60, 0.02f);
            Assert.True(_glow.ClassListContains("is-hot"));
            cts.Cancel();
            // One frame after cancelling, the class is removed.
            FrameRunner.Step();
            Assert.False(_glow.ClassListContains("is-hot"));
        }

        [Fact]
        public void Missing_target_is_named_and_nulls_are_rejected()
        {
            var ex = Assert.Throws<InvalidOperationException>(() => _player.Set(Feedback("nowhere"), true));
            Assert.Contains("'nowhere'", ex.Message);
            // Null feedback and a null host are rejected.
            Assert.Throws<ArgumentNullException>(() => _player.Set(null, true));
            Assert.Throws<ArgumentNullException>(() => new UIFeedbackPlayer(null));
        }
    }
}
