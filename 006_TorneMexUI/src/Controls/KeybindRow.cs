/*
 * Builds a settings row with a label, a keys container and a rebind button. Because
 * contentContainer is overridden, children added from UXML or code go into the keys container, not
 * beside the label.
 */
using UnityEngine.UIElements;

namespace TorneMex.UI.Controls
{
    [UxmlElement("KeybindRow")]
    public sealed partial class KeybindRow : VisualElement
    {
        private readonly Label _label;
        private readonly Button _rebind;

        public KeybindRow()
        {
            AddToClassList("settings-row");

            _label = new Label();
            _label.AddToClassList("settings-row__label");
            // hierarchy.Add skips the overridden contentContainer, so the label sits directly in
            // the row. A plain Add would route it into the keys container.
            hierarchy.Add(_label);

            var control = new VisualElement();
            control.AddToClassList("settings-row__control");
            control.AddToClassList("keybind");

            // The get-only override is assigned once here, before any child can be added through
            // it.
            contentContainer = new VisualElement();
            contentContainer.AddToClassList("keybind__keys");
            control.Add(contentContainer);

            _rebind = new Button { text = "REBIND" };
            _rebind.AddToClassList("rebind-btn");
            control.Add(_rebind);

            hierarchy.Add(control);
        }

        public override VisualElement contentContainer { get; }

        [UxmlAttribute("label")]
        public string LabelText
        {
            get => _label.text;
            set => _label.text = value;
        }

        [UxmlAttribute("rebind-name")]
        public string RebindName
        {
            get => _rebind.name;
            // A null name is stored as an empty string, so lookups by name never meet a null.
            set => _rebind.name = value ?? "";
        }

        [UxmlAttribute("rebind-text")]
        public string RebindText
        {
            get => _rebind.text;
            set => _rebind.text = value;
        }
    }
}
