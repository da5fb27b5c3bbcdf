/*
 * Draws a progress bar as a track holding a fill element whose scale on one axis equals the
 * progress, clamped to 0 through 1. Progress, Vertical and FillClass can be set from UXML. Setting
 * Progress or Vertical reapplies the scale, and Vertical also toggles a modifier class so USS can
 * lay the bar out upright.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace TorneMex.UI.Controls
{
    [UxmlElement("FillBar")]
    public partial class FillBar : VisualElement
    {
        private readonly VisualElement _fill;
        private float _progress;
        private bool _vertical;
        private string _fillClass = "";

        public FillBar()
        {
            AddToClassList("progress-bar");

            var track = new VisualElement { name = "bar-track" };
            track.AddToClassList("progress-bar__track");

            // Ignoring picking means pointer events are not picked by the fill and go to the track
            // beneath it.
            _fill = new VisualElement { name = "bar-fill", pickingMode = PickingMode.Ignore };
            _fill.AddToClassList("progress-bar__fill");

            track.Add(_fill);
            Add(track);
            // The fill starts at the default progress of zero rather than at its full scale.
            ApplyProgressScale();
        }

        [UxmlAttribute]
        public float Progress { get => _progress; set => SetProgress(value); }

        [UxmlAttribute]
        public string FillClass { get => _fillClass; set => SetFillClass(value); }

        [UxmlAttribute]
        public bool Vertical
        {
            get => _vertical;
            set
            {
                if (_vertical == value)
                {
                    return;
                }

                _vertical = value;
                EnableInClassList("progress-bar--vertical", value);
                ApplyProgressScale();
            }
        }

        public void SetProgress(float value)
        {
            // Example: 1.4 becomes 1 and -0.2 becomes 0; a value of 0.25 scales the fill to a
            // quarter on x, or on y when vertical.
            _progress = Mathf.Clamp01(value);
            ApplyProgressScale();
        }

        private void ApplyProgressScale()
        {
            _fill.style.scale = _vertical
                ? new Scale(new Vector3(1f, _progress, 1f))
                : new Scale(new Vector3(_progress, 1f, 1f));
        }

        public void SetFillClass(string className)
        {
            // The previous custom class is removed first, so at most one class set here is on the
            // fill at a time; passing null or empty only clears it.
            if (!string.IsNullOrEmpty(_fillClass))
            {
                _fill.RemoveFromClassList(_fillClass);
            }

            _fillClass = className;

            if (!string.IsNullOrEmpty(className))
            {
                _fill.AddToClassList(className);
            }
        }
    }
}
