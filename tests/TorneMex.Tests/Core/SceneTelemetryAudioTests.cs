/*
 * Tests the scene loader's overlay fade and the bootstrap that picks the first scene. It also
 * tests the telemetry adapter, which passes events to GameAnalytics only with consent, the camera
 * component that chooses anti-aliasing per platform, and the UI audio service that plays FMOD
 * one-shots. The constructor and Dispose reset the GameAnalytics recorder, the SDK flag, the
 * RuntimeManager log and the platform override, because these are static and outlive a single test
 * object. FrameRunner steps frames so that fades, scene loads and Start calls happen in the order
 * the asserts expect.
 */
using System.Linq;
using FMODUnity;
using GameAnalyticsSDK;
using TorneMex.Core.Rendering;
using TorneMex.Core.SceneManagement;
using TorneMex.Core.Telemetry;
using TorneMex.UI.Audio;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;
using VContainer;
using Xunit;

namespace TorneMex.Tests.Core
{
    public class SceneTelemetryAudioTests : CoreTest
    {
        public SceneTelemetryAudioTests()
        {
            GameAnalytics.Reset();
            ResetSdkFlag();
            RuntimeManager.ResetLog();
        }

        /// <summary>
        /// Dispose also clears the platform that CameraOn set, so later tests see the default
        /// platform again.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            GameAnalytics.Reset();
            ResetSdkFlag();
            Application.SetPlatform(null);
        }

        // The SDK flag is static, as the SDK lives for the whole process; a new test is a new process.
        private static void ResetSdkFlag() =>
            typeof(GameAnalyticsTelemetryService).GetProperty(nameof(GameAnalyticsTelemetryService.IsSdkInitialized))
                .SetValue(null, false);

        /// <summary>
        /// Builds a SceneLoader whose "_overlayDocument" field holds a document with an element
        /// named "loading-overlay". It then steps one frame so the loader finishes starting up
        /// before tests use SceneLoader.Instance, and returns the overlay so tests can read its
        /// opacity and display.
        /// </summary>
        private static VisualElement NewSceneLoader()
        {
            var go = new GameObject("SceneLoader");
            var doc = go.AddComponent<UIDocument>();
            var overlay = new VisualElement { name = "loading-overlay" };
            doc.rootVisualElement.Add(overlay);
            go.AddComponent<SceneLoader>().Set("_overlayDocument", doc);
            FrameRunner.Step();
            return overlay;
        }

        [Fact]
        public void SceneLoaderFadesOverlayInLoadsThenFadesOutAndDropsReentry()
        {
            VisualElement overlay = NewSceneLoader();
            var oldScene = new GameObject("OldSceneRoot");
            // Before any load, the overlay is hidden and fully transparent.
            Assert.Equal((0f, DisplayStyle.None), (overlay.resolvedStyle.opacity, overlay.style.display.value));
            Time.timeScale = 0f; // the fade runs on unscaled time

            ISceneLoader loader = SceneLoader.Instance;
            loader.LoadScene(SceneNames.Game);
            FrameRunner.Step(0.1f);
            // This second request arrives while the first is still fading in, and it is dropped,
            // so Corridor is never loaded.
            loader.LoadScene(SceneNames.Corridor);
            Assert.Equal(DisplayStyle.Flex, overlay.style.display.value);
            // After 0.1 s the fade is only partway done, and no scene has loaded yet.
            Assert.InRange(overlay.resolvedStyle.opacity, 0.01f, 0.99f);
            Assert.Null(SceneManager.LastLoadedScene);

            // Once the fade-in ends, the Game scene loads and the old scene's objects are
            // destroyed, while the loader itself survives the change.
            FrameRunner.Run(4, 0.1f);
            Assert.Equal(SceneNames.Game, SceneManager.LastLoadedScene);
            Assert.False(oldScene);
            Assert.NotNull(SceneLoader.Instance);
            // Six more frames fade the overlay out and hide it again.
            FrameRunner.Run(6, 0.1f);
            Assert.Equal((0f, DisplayStyle.None), (overlay.resolvedStyle.opacity, overlay.style.display.value));
            Assert.Equal(SceneNames.Game, SceneManager.LastLoadedScene);

            // LoadMainMenu goes through the same fade-and-load path.
            loader.LoadMainMenu();
            FrameRunner.Run(5, 0.1f);
            Assert.Equal(SceneNames.MainMenu, SceneManager.LastLoadedScene);
        }

        [Fact]
        public void BootstrapLoadsTheEditorTargetSceneOnceThenTheDefault()
        {
            NewSceneLoader();
            var scope = new GameObject("Root").AddComponent<TorneMex.Game.DI.RootLifetimeScope>();
            // The root scope exposes the already existing SceneLoader.Instance as ISceneLoader.
            Assert.Same(SceneLoader.Instance, scope.Container.Resolve<ISceneLoader>());
            // The bootstrap loads the scene named by this key once and then deletes the key, so
            // the second bootstrap falls back to MainMenu.
            PlayerPrefs.SetString("EditorBootstrap_TargetScene", SceneNames.Corridor);

            new GameObject("Bootstrap").AddComponent<BootstrapSceneLoader>();
            FrameRunner.Run(12, 0.1f);
            Assert.Equal(SceneNames.Corridor, SceneManager.LastLoadedScene);
            Assert.False(PlayerPrefs.HasKey("EditorBootstrap_TargetScene"));

            new GameObject("Bootstrap").AddComponent<BootstrapSceneLoader>();
            FrameRunner.Run(12, 0.1f);
            Assert.Equal(SceneNames.MainMenu, SceneManager.LastLoadedScene);
        }

        private static ITelemetryService Adapter()
        {
            // As GameLifetimeScope.RegisterRun registers it.
            var builder = new ContainerBuilder();
            builder.Register<GameAnalyticsTelemetryAdapter>(Lifetime.Singleton).As<ITelemetryService>();
            return builder.Build().Resolve<ITelemetryService>();
        }

        [Fact]
        public void TelemetryIsSubmittedOnlyWithStoredConsent()
        {
            new GameObject("GameAnalytics").AddComponent<GameAnalyticsTelemetryService>();
            ITelemetryService telemetry = Adapter();
            Assert.True(GameAnalytics.Initialized);
            Assert.False(telemetry.HasConsent);

            // No consent has been given yet, so this event is dropped.
            telemetry.TrackDesign("ignored");
            telemetry.GrantConsent();
            telemetry.TrackProgression(TelemetryProgressionStatus.Complete, "run", "wave1", 5);
            telemetry.TrackProgression(TelemetryProgressionStatus.Fail, "run");
            // A status value outside the enum is recorded as Start.
            telemetry.TrackProgression((TelemetryProgressionStatus)9, "odd");
            telemetry.TrackDesign("kill", 2f);
            telemetry.RevokeConsent();
            telemetry.TrackDesign("ignored");

            // The events sent before consent and after the revoke are missing. Progression parts
            // are joined with colons, and an optional score is added at the end.
            Assert.Equal(new[] { "Progression Complete run:wave1 score 5", "Progression Fail run", "Progression Start odd", "Design kill = 2" },
                GameAnalytics.Recorded.Select(e => e.ToString()));
            Assert.False(telemetry.HasConsent);

            // Consent is kept in PlayerPrefs and read again when the SDK starts after a restart.
            telemetry.GrantConsent();
            FrameRunner.Reset();
            GameAnalytics.Reset();
            ResetSdkFlag();
            new GameObject("GameAnalytics").AddComponent<GameAnalyticsTelemetryService>();
            Assert.True(Adapter().HasConsent);
            Assert.True(GameAnalytics.EventSubmissionEnabled);
        }

        [Fact]
        public void TelemetryWithoutTheServiceObjectDropsEverything()
        {
            // Without the GameAnalytics service object the SDK never starts, so GrantConsent has
            // no effect and events are dropped.
            ITelemetryService telemetry = Adapter();
            telemetry.GrantConsent();
            telemetry.TrackDesign("kill");
            Assert.False(telemetry.HasConsent);
            Assert.False(GameAnalytics.Initialized);

            // The service object initializes the SDK on its own Start, with consent off.
            new GameObject("GameAnalytics").AddComponent<GameAnalyticsTelemetryService>();
            FrameRunner.Step();
            Assert.True(GameAnalyticsTelemetryService.IsSdkInitialized);
            Assert.False(GameAnalytics.EventSubmissionEnabled);
        }

        /// <summary>
        /// Sets the platform and builds the camera object inactive, so the selector and its
        /// desktopQuality are in place before activation runs it. The Linux case adds URP camera
        /// data preset to None, to show that the selector overrides it. The asserts require a
        /// Camera and exactly one URP data component, whether or not the test added one.
        /// </summary>
        private static UniversalAdditionalCameraData CameraOn(RuntimePlatform platform, bool withUrpData)
        {
            Application.SetPlatform(platform);
            var go = new GameObject("Camera");
            go.SetActive(false);
            if (withUrpData) go.AddComponent<UniversalAdditionalCameraData>().antialiasing = AntialiasingMode.None;
            go.AddComponent<CameraAASelector>().Set("desktopQuality", AntialiasingQuality.Low);
            go.SetActive(true);
            Assert.NotNull(go.GetComponent<Camera>());
            return Assert.Single(go.GetComponentsInChildren<UniversalAdditionalCameraData>());
        }

        [Fact]
        public void CameraAntiAliasingFollowsThePlatform()
        {
            foreach (RuntimePlatform desktop in new[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.WindowsEditor, RuntimePlatform.OSXPlayer })
            {
                UniversalAdditionalCameraData data = CameraOn(desktop, withUrpData: desktop == RuntimePlatform.LinuxPlayer);
                // Every desktop platform, the editor included, gets SMAA at the configured desktop
                // quality, with post-processing on.
                Assert.Equal((true, AntialiasingMode.SubpixelMorphologicalAntiAliasing, AntialiasingQuality.Low),
                    (data.renderPostProcessing, data.antialiasing, data.antialiasingQuality));
            }

            // 11 is Unity's Android player: not a desktop platform.
            UniversalAdditionalCameraData mobile = CameraOn((RuntimePlatform)11, withUrpData: false);
            // The non-desktop platform gets FXAA at Medium, whatever desktopQuality is set to.
            Assert.Equal((true, AntialiasingMode.FastApproximateAntialiasing, AntialiasingQuality.Medium),
                (mobile.renderPostProcessing, mobile.antialiasing, mobile.antialiasingQuality));
        }

        [Fact]
        public void UIAudioPlaysEachConfiguredSoundAndSkipsUnwiredOnes()
        {
            // Select is left unset on purpose.
            var config = ScriptableObject.CreateInstance<UIAudioConfigSO>()
                .Set("_click", EventReference.Find("event:/UI/Click"))
                .Set("_hover", EventReference.Find("event:/UI/Hover"))
                .Set("_accept", EventReference.Find("event:/UI/Accept"));
            var builder = new ContainerBuilder();
            builder.RegisterInstance(config);
            builder.Register<UIAudioService>(Lifetime.Singleton);
            var audio = builder.Build().Resolve<UIAudioService>();

            audio.PlayClick();
            audio.PlayHover();
            audio.PlayAccept();
            audio.PlaySelect();
            audio.PlaySelect();

            // Each configured sound plays once, in call order and as a one-shot. Both PlaySelect
            // calls play nothing.
            Assert.Equal(new[] { "event:/UI/Click", "event:/UI/Hover", "event:/UI/Accept" }, RuntimeManager.Played.Select(p => p.Path));
            Assert.All(RuntimeManager.Played, p => Assert.True(p.OneShot));
            // The missing Select event is logged only once, even though it was requested twice.
            Assert.Single(Debug.Logs, l => l.message.Contains("'Select'"));
        }
    }
}
