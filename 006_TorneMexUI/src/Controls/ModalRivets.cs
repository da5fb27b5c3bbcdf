/*
 * Lays four corner rivet elements over a modal. The overlay and each rivet ignore picking, so
 * pointer events reach the modal content beneath. Each rivet's corner placement comes from its USS
 * class.
 */
using UnityEngine.UIElements;

namespace TorneMex.UI.Controls
{
    [UxmlElement("ModalRivets")]
    public sealed partial class ModalRivets : VisualElement
    {
        public ModalRivets()
        {
            pickingMode = PickingMode.Ignore;
            AddToClassList("modal__rivets");
            AddCorner("modal__rivet--tl");
            AddCorner("modal__rivet--tr");
            AddCorner("modal__rivet--bl");
            AddCorner("modal__rivet--br");
        }

        private void AddCorner(string cornerClass)
        {
            var rivet = new VisualElement { pickingMode = PickingMode.Ignore };
            rivet.AddToClassList("modal__rivet");
            rivet.AddToClassList(cornerClass);
            // Add goes to this element itself, since it does not override contentContainer.
            Add(rivet);
        }
    }
}
