/*
 * Keeps a stack of screens in which only the top one is attached to the host. Covered screens are
 * detached but kept, while popped or cleared ones are detached and disposed. The synchronous
 * methods swap screens at once. The async ones play an out transition on the leaving screen, make
 * the swap, then play an in transition on the arriving one, using the given transition or the
 * default. IsTransitioning lets only one async change run at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Screens
{
    public sealed class ScreenStack : IScreenStack
    {
        private readonly IScreenTransition _defaultTransition;
        private readonly VisualElement _host;
        private readonly Stack<IScreen> _stack = new Stack<IScreen>();

        public ScreenStack(
            VisualElement host,
            IScreenTransition defaultTransition = null)
        {
            _host = host;
            _defaultTransition = defaultTransition;
        }

        public void Dispose()
        {
            Clear();
        }

        public int Depth => _stack.Count;
        public IScreen Current => _stack.Count > 0 ? _stack.Peek() : null;
        public bool IsTransitioning { get; private set; }

        public void Push(IScreen screen)
        {
            if (screen == null)
            {
                throw new ArgumentNullException(nameof(screen));
            }

            // The covered screen is detached before the new one attaches, so the host holds one
            // screen tree at a time.
            Current?.Detach();
            _stack.Push(screen);
            screen.Attach(_host);
        }

        public void Pop()
        {
            if (_stack.Count == 0)
            {
                throw new InvalidOperationException("ScreenStack is empty; nothing to pop.");
            }

            IScreen leaving = _stack.Pop();
            leaving.Detach();
            leaving.Dispose();
            // For ScreenBase screens, reattaching the uncovered screen builds its tree again,
            // since Detach dropped the old one.
            Current?.Attach(_host);
        }

        public void Reset(IScreen rootScreen)
        {
            Clear();
            Push(rootScreen);
        }

        public void Clear()
        {
            // Screens come off top first; each is detached, which does nothing for covered ones,
            // and then disposed.
            while (_stack.Count > 0)
            {
                IScreen screen = _stack.Pop();
                screen.Detach();
                screen.Dispose();
            }
        }

        public async UniTask PushAsync(
            IScreen screen,
            IScreenTransition transition = null,
            CancellationToken ct = default)
        {
            if (screen == null)
            {
                throw new ArgumentNullException(nameof(screen));
            }

            // A call made while another async change runs returns at once and does nothing: the
            // screen is not pushed and the caller is not told.
            if (IsTransitioning)
            {
                return;
            }

            IsTransitioning = true;
            try
            {
                IScreenTransition trans = transition ?? _defaultTransition;
                IScreen leaving = Current;
                // Transitions run only on a screen with a live root; with no transition and no
                // current screen this behaves like Push.
                if (leaving != null && trans != null && leaving.Root != null)
                {
                    await trans.PlayOutAsync(leaving.Root, ct);
                }

                leaving?.Detach();
                _stack.Push(screen);
                screen.Attach(_host);

                if (trans != null && screen.Root != null)
                {
                    await trans.PlayInAsync(screen.Root, ct);
                }
            }
            finally
            {
                // Cleared in finally so a cancelled or failed transition does not block later
                // changes; a cancel during the out transition leaves the stack unchanged.
                IsTransitioning = false;
            }
        }

        public async UniTask PopAsync(
            IScreenTransition transition = null,
            CancellationToken ct = default)
        {
            // An empty stack throws before the transition guard is checked, whereas ClearAsync
            // returns.
            if (_stack.Count == 0)
            {
                throw new InvalidOperationException("ScreenStack is empty; nothing to pop.");
            }

            if (IsTransitioning)
            {
                return;
            }

            IsTransitioning = true;
            try
            {
                IScreenTransition trans = transition ?? _defaultTransition;
                // The leaving screen stays on the stack, and so is Current, while its out
                // transition plays.
                IScreen leaving = _stack.Peek();

                if (trans != null && leaving.Root != null)
                {
                    await trans.PlayOutAsync(leaving.Root, ct);
                }

                _stack.Pop();
                leaving.Detach();
                leaving.Dispose();

                IScreen newTop = Current;
                if (newTop != null)
                {
                    newTop.Attach(_host);
                    if (trans != null && newTop.Root != null)
                    {
                        await trans.PlayInAsync(newTop.Root, ct);
                    }
                }
            }
            finally
            {
                IsTransitioning = false;
            }
        }

        public async UniTask ClearAsync(
            IScreenTransition transition = null,
            CancellationToken ct = default)
        {
            if (_stack.Count == 0)
            {
                return;
            }

            if (IsTransitioning)
            {
                return;
            }

            IsTransitioning = true;
            try
            {
                IScreenTransition trans = transition ?? _defaultTransition;
                IScreen top = _stack.Peek();
                if (trans != null && top.Root != null)
                {
                    await trans.PlayOutAsync(top.Root, ct);
                }

                // Only the top screen gets an out transition; Clear then removes all of them with
                // no in transition.
                Clear();
            }
            finally
            {
                IsTransitioning = false;
            }
        }
    }
}
