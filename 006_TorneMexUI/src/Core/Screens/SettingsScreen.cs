/*
 * Settings screen that, each time it is attached, builds a SettingsPanel on its fresh root and
 * wires it to the screen stack. Back pops this screen through PopAsync and Controls pushes a new
 * screen from the factory, both fired without awaiting.
 */
using System;
using Cysharp.Threading.Tasks;
using TorneMex.Core.Telemetry;
using TorneMex.UI.Audio;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Screens
{
    public sealed class SettingsScreen : ScreenBase
    {
        private readonly Func<IScreen> _controlsFactory;
        private readonly UIAudioService _sound;
        private readonly IScreenStack _stack;
        private readonly ITelemetryService _telemetry;

        public SettingsScreen(
            VisualTreeAsset asset,
            UIAudioService sound,
            IScreenStack stack,
            Func<IScreen> controlsFactory,
            ITelemetryService telemetry = null) : base(asset)
        {
            _sound = sound;
            _stack = stack;
            _controlsFactory = controlsFactory;
            _telemetry = telemetry;
        }

        public override string Name => "Settings";

        protected override void OnAttached(VisualElement root)
        {
            // The panel is not kept in a field; it is built again on every attach, because each
            // attach comes with a new root.
            _ = new SettingsPanel(
                root: root,
                sound: _sound,
                onBack: () => _stack.PopAsync().Forget(),
                onControls: () => _stack.PushAsync(_controlsFactory()).Forget(),
                telemetry: _telemetry);
        }
    }
}
