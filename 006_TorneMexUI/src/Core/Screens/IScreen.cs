using System;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Screens
{
    // Lifecycle contract every UI screen implements. Attach/Detach are synchronous —
    // animated transitions live one level up in IScreenStack.
    public interface IScreen : IDisposable
    {
        string Name { get; }
        VisualElement Root { get; }

        /// <summary>
        /// Host is the element the screen's Root is placed into; Detach undoes this.
        /// </summary>
        void Attach(VisualElement host);

        void Detach();
    }
}
