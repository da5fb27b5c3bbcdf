using System;
using TorneMex.Core.Telemetry;
using TorneMex.UI.Audio;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Screens
{
    /// <summary>
    /// Wires the settings view: the back and controls buttons click and call back, and the consent
    /// toggle grants or revokes telemetry consent.
    /// </summary>
    public sealed class SettingsPanel
    {
        private const string BackButtonName = "btn-back";
        private const string ControlsButtonName = "btn-controls";
        private const string ConsentToggleName = "toggle-consent";

        public SettingsPanel(
            VisualElement root,
            UIAudioService sound,
            Action onBack,
            Action onControls,
            ITelemetryService telemetry)
        {
            ((Button)root.Require(BackButtonName)).clicked += () =>
            {
                sound.PlayClick();
                onBack();
            };

            ((Button)root.Require(ControlsButtonName)).clicked += () =>
            {
                sound.PlayClick();
                onControls();
            };

            // Without a telemetry service the toggle shows off and changes nothing.
            var consent = (Toggle)root.Require(ConsentToggleName);
            consent.SetValueWithoutNotify(telemetry != null && telemetry.HasConsent);
            consent.RegisterValueChangedCallback(evt =>
            {
                if (telemetry == null)
                {
                    return;
                }

                if (evt.newValue)
                {
                    telemetry.GrantConsent();
                }
                else
                {
                    telemetry.RevokeConsent();
                }
            });
        }
    }
}
