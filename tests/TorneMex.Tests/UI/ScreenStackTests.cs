/*
 * Tests for ScreenStack using CountingScreen instances: synchronous Push, Pop, Reset and Clear,
 * rejected misuse, and asynchronous variants that run a FadeTransition while FrameRunner steps
 * frames. Only the top screen stays attached to the host; a covered screen loses its tree and gets
 * a new one when uncovered, and a screen leaving the stack is disposed. The fade shows as the In
 * and Out classes on the entering and leaving trees. Each test starts from a reset FrameRunner and
 * a fresh UIDocument root.
 */
using System;
using Cysharp.Threading.Tasks;
using TorneMex.UI.Core.Screens;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace TorneMex.Tests.UI
{
    public class ScreenStackTests
    {
        private const string In = "screen-transition--in", Out = "screen-transition--out";
        private readonly VisualElement _root;
        /// <summary>
        /// Each screen counts its attaches and disposes, which the asserts below read.
        /// </summary>
        private readonly CountingScreen _a = new("A"), _b = new("B"), _c = new("C");

        public ScreenStackTests()
        {
            FrameRunner.Reset();
            _root = UiKit.NewRoot();
        }

        [Fact]
        public void Push_Pop_Reset_Clear_keep_only_the_top_attached_and_dispose_what_leaves()
        {
            var stack = new ScreenStack(_root);
            stack.Push(_a);
            VisualElement aTree = _a.Root;
            // ScreenBase builds the screen from its asset and stretches it over the host.
            Assert.NotNull(aTree.Q<Label>("title"));
            Assert.Equal(LengthUnit.Percent, aTree.style.width.value.unit);
            Assert.Equal(1f, aTree.style.flexGrow.value);

            stack.Push(_b);
            Assert.Same(_b.Root, Assert.Single(_root.Children()));
            // Covering A clears its Root and takes its old tree off the panel, without disposing
            // A.
            Assert.Null(_a.Root);
            Assert.Null(aTree.panel);
            Assert.NotNull(_b.Root.panel);

            VisualElement bTree = _b.Root;
            stack.Pop();
            Assert.Equal(1, _b.Disposed);
            Assert.Null(bTree.parent);
            // Popping B disposes it and attaches A a second time with a new tree.
            Assert.Equal(2, _a.Attached);
            Assert.NotSame(aTree, _a.Root);
            Assert.Same(_a, stack.Current);

            stack.Reset(_c);
            // Reset disposes A, the only screen left, and leaves C alone at depth 1.
            Assert.Equal((1, 1), (_a.Disposed, stack.Depth));
            Assert.Same(_c, stack.Current);

            stack.Clear();
            // Clear disposes C and leaves the host with no children.
            Assert.Equal((0, 0, 1), (stack.Depth, _root.childCount, _c.Disposed));
        }

        [Fact]
        public void Misuse_is_rejected()
        {
            var stack = new ScreenStack(_root);
            // Pop and PopAsync on an empty stack throw, while ClearAsync on an empty stack
            // completes.
            Assert.Throws<InvalidOperationException>(() => stack.Pop());
            Assert.Throws<InvalidOperationException>(() => stack.PopAsync().GetAwaiter().GetResult());
            Assert.Throws<ArgumentNullException>(() => stack.Push(null));
            stack.ClearAsync().GetAwaiter().GetResult();

            stack.Push(_a);
            // Attaching an already attached screen throws with its name in quotes; Detach can be
            // called twice.
            var ex = Assert.Throws<InvalidOperationException>(() => _a.Attach(_root));
            Assert.Contains("'A'", ex.Message);
            _a.Detach();
            _a.Detach();
            Assert.Equal(0, _root.childCount);
        }

        [Fact]
        public void PushAsync_fades_out_then_in_on_unscaled_time_and_drops_a_push_meanwhile()
        {
            var stack = new ScreenStack(_root, ScriptableObject.CreateInstance<FadeTransition>());
            stack.Push(_a);
            VisualElement aTree = _a.Root;
            // With the time scale at 0, the fade can only finish on unscaled time.
            Time.timeScale = 0f;

            stack.PushAsync(_b).Forget();
            Assert.True(stack.IsTransitioning);
            Assert.True(aTree.ClassListContains(Out));
            // This push arrives mid-transition and is dropped, so C is never attached.
            stack.PushAsync(_c).Forget();

            // When B attaches, A has lost the Out class and left the panel, and B carries In.
            UiKit.StepUntil(() => _b.Root != null);
            Assert.False(aTree.ClassListContains(Out));
            Assert.Null(aTree.panel);
            Assert.True(_b.Root.ClassListContains(In));

            UiKit.StepUntil(() => !stack.IsTransitioning);
            Assert.False(_b.Root.ClassListContains(In));
            // At least 0.35 s of unscaled time passed while the time scale stayed at 0.
            Assert.True(Time.unscaledTime >= 0.35f);
            Assert.Equal((2, 0), (stack.Depth, _c.Attached));
        }

        [Fact]
        public void PopAsync_and_ClearAsync_fade_the_top_and_dispose_it()
        {
            var stack = new ScreenStack(_root, ScriptableObject.CreateInstance<FadeTransition>());
            stack.Push(_a);
            stack.Push(_b);
            VisualElement bTree = _b.Root;

            stack.PopAsync().Forget();
            // B stays current while its fade-out runs.
            Assert.Same(_b, stack.Current);
            Assert.True(bTree.ClassListContains(Out));
            UiKit.StepUntil(() => !stack.IsTransitioning);
            Assert.Equal((1, 2), (_b.Disposed, _a.Attached));
            Assert.Same(_a, stack.Current);
            // After the pop, A is current again with no In class left on its new tree.
            Assert.False(_a.Root.ClassListContains(In));

            stack.Push(_c);
            stack.ClearAsync().Forget();
            Assert.True(_c.Root.ClassListContains(Out));
            UiKit.StepUntil(() => !stack.IsTransitioning);
            // ClearAsync fades only the top screen, C, yet disposes every screen on the stack.
            Assert.Equal((0, 1, 1), (stack.Depth, _a.Disposed, _c.Disposed));
        }
    }
}
