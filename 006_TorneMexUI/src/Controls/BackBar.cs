/*
 * Builds a bar holding a single Back button that UXML can place as the BackBar element; its text
 * attribute reads and writes the button's label, which starts as BACK.
 */
using UnityEngine.UIElements;

namespace TorneMex.UI.Controls
{
    [UxmlElement("BackBar")]
    public sealed partial class BackBar : VisualElement
    {
        private readonly Button _button;

        public BackBar()
        {
            AddToClassList("menu-shell__back-bar");
            _button = new Button { name = "btn-back", text = "BACK" };
            _button.AddToClassList("btn");
            _button.AddToClassList("btn--back");
            Add(_button);
        }

        [UxmlAttribute("text")]
        public string Text
        {
            get => _button.text;
            set => _button.text = value;
        }
    }
}
