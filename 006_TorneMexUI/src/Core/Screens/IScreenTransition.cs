using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Screens
{
    // Plays the in/out animation of a screen's target element.
    public interface IScreenTransition
    {
        /// <summary>
        /// Both take the same target element, the screen root being shown or hidden, and honour ct
        /// to stop early.
        /// </summary>
        UniTask PlayInAsync(VisualElement target, CancellationToken ct);
        UniTask PlayOutAsync(VisualElement target, CancellationToken ct);
    }
}
