/*
 * Base for screens built from a UXML asset. Attach clones a fresh tree, stretches it to fill the
 * host, adds it and calls OnAttached. Detach calls OnDetaching, removes the tree and forgets it.
 * Because Root is dropped on detach, every later Attach builds a new tree and runs OnAttached
 * again, which is how ScreenStack restores a screen it uncovers.
 */
using System;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Screens
{
    public abstract class ScreenBase : IScreen
    {
        private readonly VisualTreeAsset _asset;

        private VisualElement _host;

        protected ScreenBase(VisualTreeAsset asset)
        {
            _asset = asset;
        }

        public VisualElement Root { get; private set; }

        public abstract string Name { get; }

        public void Attach(VisualElement host)
        {
            if (Root != null)
            {
                throw new InvalidOperationException(
                    $"Screen '{Name}' is already attached.");
            }

            _host = host;
            Root = _asset.Instantiate();
            Root.style.flexGrow = 1f;
            Root.style.flexShrink = 1f;
            Root.style.width = Length.Percent(100f);
            Root.style.height = Length.Percent(100f);
            host.Add(Root);
            OnAttached(Root);
        }

        public void Detach()
        {
            // When the screen is not attached nothing happens, so ScreenStack can detach every
            // screen it clears.
            if (Root == null || _host == null)
            {
                return;
            }

            OnDetaching();
            _host.Remove(Root);
            Root = null;
            _host = null;
        }

        public virtual void Dispose()
        {
            // Overridable. Default no-op so pure visual screens don't have to ceremony.
        }

        protected abstract void OnAttached(VisualElement root);

        protected virtual void OnDetaching()
        {
            // Overridable. Default no-op so pure visual screens don't have to ceremony.
        }
    }
}
