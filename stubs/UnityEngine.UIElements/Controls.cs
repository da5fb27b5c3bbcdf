// Stand-in for the UI Toolkit controls the project uses: Label, Button, Toggle, Slider, TemplateContainer.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public class TemplateContainer : VisualElement { }

    public class TextElement : VisualElement
    {
        public string text { get; set; } = "";
    }

    public class Label : TextElement { }

    // A ClickEvent sent to the button (button.SendEvent(new ClickEvent())) is a click.
    public class Button : TextElement
    {
        public event Action clicked;

        public Button() => RegisterCallback<ClickEvent>(_ => clicked?.Invoke());
    }

    public abstract class BaseField<T> : VisualElement
    {
        private T _value;

        // Set from UXML (label="..."), read by nothing here.
        public string label { set { } }

        // As in Unity, a change is announced (ChangeEvent, bubbling) only while the field is on a panel.
        public virtual T value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                if (panel != null) SendEvent(new ChangeEvent<T> { newValue = value });
            }
        }

        public void SetValueWithoutNotify(T newValue) => _value = newValue;
        public void RegisterValueChangedCallback(EventCallback<ChangeEvent<T>> callback) => RegisterCallback(callback);
        public void UnregisterValueChangedCallback(EventCallback<ChangeEvent<T>> callback) => UnregisterCallback(callback);
    }

    public class Toggle : BaseField<bool> { }

    public class Slider : BaseField<float>
    {
        public float lowValue { get; set; }
        public float highValue { get; set; } = 10f;

        public override float value
        {
            get => base.value;
            set => base.value = Mathf.Clamp(value, Mathf.Min(lowValue, highValue), Mathf.Max(lowValue, highValue));
        }
    }
}
