/*
 * Tests for SettingsScreen on a ScreenStack and for the SettingsPanel behind it, with the view
 * loaded from the repository's SettingsView.uxml. The UIAudioService is given a single click
 * event, so Clicks counts how often it reached the RuntimeManager log. The constructor resets that
 * log, FrameRunner and the data folder, so click counts and the consent choice start clean in each
 * test.
 */
using System;
using System.Linq;
using FMODUnity;
using TorneMex.Core.Telemetry;
using TorneMex.UI.Audio;
using TorneMex.UI.Core.Screens;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace TorneMex.Tests.UI
{
    public class SettingsScreenTests
    {
        private const string ClickPath = "event:/UI/Click";
        private readonly VisualElement _root;
        private readonly UIAudioService _sound;

        public SettingsScreenTests()
        {
            FrameRunner.Reset();
            // Consent lives in PlayerPrefs: a fresh data folder keeps earlier runs' choice out.
            Application.SetPersistentDataPath(Game.GameKit.NewDataFolder());
            RuntimeManager.ResetLog();
            _root = UiKit.NewRoot();
            _sound = new UIAudioService(ScriptableObject.CreateInstance<UIAudioConfigSO>().Set("_click", EventReference.Find(ClickPath)));
        }

        /// <summary>
        /// Counts played entries whose path is the click event.
        /// </summary>
        private static int Clicks => RuntimeManager.Played.Count(p => p.Path == ClickPath);

        [Fact]
        public void Settings_on_the_stack_pushes_controls_toggles_consent_and_goes_back()
        {
            // A telemetry service component exists before the adapter is built; the consent toggle
            // then drives the adapter's HasConsent.
            new GameObject("telemetry").AddComponent<GameAnalyticsTelemetryService>();
            ITelemetryService telemetry = new GameAnalyticsTelemetryAdapter();
            var stack = new ScreenStack(_root);
            var menu = new CountingScreen("Menu");
            var controls = new CountingScreen("Controls");
            // The Controls screen comes from a factory, so the button push below places that same
            // instance on top.
            var settings = new SettingsScreen(UiKit.SettingsView(), _sound, stack, () => controls, telemetry);
            stack.Push(menu);
            stack.Push(settings);

            settings.Root.Click("btn-controls");
            Assert.Same(controls, stack.Current);
            // Each button click plays the click sound once.
            Assert.Equal(1, Clicks);
            stack.Pop();

            var consent = settings.Root.Q<Toggle>("toggle-consent");
            // With a fresh data folder, consent starts off.
            Assert.False(consent.value);
            consent.value = true;
            Assert.True(telemetry.HasConsent);
            consent.value = false;
            Assert.False(telemetry.HasConsent);

            settings.Root.Click("btn-back");
            Assert.Same(menu, stack.Current);
            Assert.Equal(2, Clicks);
        }

        [Fact]
        public void Panel_without_telemetry_ignores_the_toggle_and_a_missing_element_is_named()
        {
            VisualElement view = UiKit.SettingsView().Instantiate();
            _root.Add(view);
            int back = 0;
            // With null telemetry, flipping the toggle does not throw; back still runs its
            // callback and plays the click.
            _ = new SettingsPanel(view, _sound, () => back++, () => { }, null);
            view.Q<Toggle>("toggle-consent").value = true;
            view.Click("btn-back");
            Assert.Equal((1, 1), (back, Clicks));

            view.Q("btn-controls").RemoveFromHierarchy();
            // Building a panel over a view without btn-controls throws with that name in the
            // message.
            var ex = Assert.Throws<InvalidOperationException>(() => new SettingsPanel(view, _sound, () => { }, () => { }, null));
            Assert.Contains("btn-controls", ex.Message);
        }
    }
}
