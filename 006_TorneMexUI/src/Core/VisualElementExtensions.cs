using System;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core
{
    public static class VisualElementExtensions
    {
        /// <summary>
        /// Q by name that fails loudly, naming the missing element, instead of returning null.
        /// </summary>
        public static VisualElement Require(this VisualElement root, string name)
        {
            return root.Q(name)
                ?? throw new InvalidOperationException(
                    $"Element '{name}' was not found under '{root.name}'.");
        }
    }
}
