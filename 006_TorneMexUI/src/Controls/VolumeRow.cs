/*
 * Builds a settings row with a label, a slider from 0 to 1 and a percentage readout, and keeps the
 * readout in step with the slider. The id attribute sets the names of the slider and the readout.
 * The slider callback and the detach handler are registered in the constructor and again on each
 * attach, and removed on detach.
 */
using UnityEngine.UIElements;

namespace TorneMex.UI.Controls
{
    [UxmlElement("VolumeRow")]
    public sealed partial class VolumeRow : VisualElement
    {
        private readonly Label _label;
        private readonly Slider _slider;
        private readonly Label _valueLabel;

        private string _id = "";

        public VolumeRow()
        {
            AddToClassList("settings-row");

            _label = new Label();
            _label.AddToClassList("settings-row__label");
            Add(_label);

            var control = new VisualElement();
            control.AddToClassList("settings-row__control");

            // The default of 0.8 shows as "80%" until a value attribute or setter replaces it.
            _slider = new Slider { lowValue = 0f, highValue = 1f, value = 0.8f };
            _slider.AddToClassList("dmh-slider");
            _slider.RegisterValueChangedCallback(OnSliderChanged);
            control.Add(_slider);

            _valueLabel = new Label();
            _valueLabel.AddToClassList("dmh-slider__value");
            control.Add(_valueLabel);

            Add(control);
            // The change callback does not fire for the initializer value, so the readout is
            // filled in directly.
            SyncValueLabel(_slider.value);
            // Unregisters on detach and registers again on attach, so a reattached row keeps its
            // readout updating.
            RegisterCallback<DetachFromPanelEvent>(OnDetachedFromPanel);
            RegisterCallback<AttachToPanelEvent>(OnAttachedToPanel);
        }

        [UxmlAttribute("label")]
        public string LabelText
        {
            get => _label.text;
            set => _label.text = value;
        }

        [UxmlAttribute("id")]
        public string Id
        {
            get => _id;
            set
            {
                _id = value ?? "";
                // For example, Id "music" gives "slider-music" and "label-music-value". A null or
                // empty Id clears both names.
                _slider.name = string.IsNullOrEmpty(_id) ? "" : "slider-" + _id;
                _valueLabel.name = string.IsNullOrEmpty(_id) ? "" : "label-" + _id + "-value";
            }
        }

        [UxmlAttribute("value")]
        public float Value
        {
            get => _slider.value;
            set
            {
                // The readout reads back _slider.value rather than the incoming value, so it shows
                // what the slider actually stored.
                _slider.value = value;
                // The slider sends its change event only while on a panel, so the readout is synced
                // here too.
                SyncValueLabel(_slider.value);
            }
        }

        private void OnAttachedToPanel(AttachToPanelEvent _)
        {
            _slider.RegisterValueChangedCallback(OnSliderChanged);
            RegisterCallback<DetachFromPanelEvent>(OnDetachedFromPanel);
        }

        private void OnDetachedFromPanel(DetachFromPanelEvent _)
        {
            // The handler removes itself, so the next attach can add it back.
            _slider.UnregisterValueChangedCallback(OnSliderChanged);
            UnregisterCallback<DetachFromPanelEvent>(OnDetachedFromPanel);
        }

        private void OnSliderChanged(ChangeEvent<float> evt) => SyncValueLabel(evt.newValue);

        /// <summary>
        /// This truncates toward zero instead of rounding: 0.857 becomes 85.7 and then "85%".
        /// </summary>
        private void SyncValueLabel(float v) => _valueLabel.text = $"{(int)(v * 100f)}%";
    }
}
