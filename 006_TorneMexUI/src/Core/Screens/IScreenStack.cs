/*
 * Declares a navigation stack of IScreen instances. Depth and Current describe its top, Push, Pop,
 * Reset and Clear change it at once, and the async versions take an optional IScreenTransition and
 * a cancellation token.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace TorneMex.UI.Core.Screens
{
    // Navigation stack with push/pop semantics.
    public interface IScreenStack
    {
        int Depth { get; }
        IScreen Current { get; }
        bool IsTransitioning { get; }

        void Push(IScreen screen);
        void Pop();
        void Reset(IScreen rootScreen);
        void Clear();

        UniTask PushAsync(IScreen screen, IScreenTransition transition = null, CancellationToken ct = default);
        UniTask PopAsync(IScreenTransition transition = null, CancellationToken ct = default);
        UniTask ClearAsync(IScreenTransition transition = null, CancellationToken ct = default);
    }
}
