/*
 * Helpers for UI tests: wrapping a UXML body in the ui namespace, loading the settings view from
 * the repository, clicking a named button, stepping FrameRunner until a condition holds, and a
 * screen that counts attaches and disposes.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using TorneMex.UI.Core.Screens;
using UnityEngine;
using UnityEngine.UIElements;

namespace TorneMex.Tests.UI
{
    /// <summary>A UIDocument's root to host screens, UXML assets, and a counting screen.</summary>
    internal static class UiKit
    {
        public static VisualElement NewRoot() => new GameObject("ui").AddComponent<UIDocument>().rootVisualElement;

        public static VisualTreeAsset Uxml(string body) =>
            VisualTreeAsset.Parse($"<ui:UXML xmlns:ui=\"UnityEngine.UIElements\">{body}</ui:UXML>");

        public static VisualTreeAsset SettingsView() =>
            VisualTreeAsset.LoadFromFile(RepoFile("006_TorneMexUI/src/Core/Screens/SettingsView.uxml"));

        public static void Click(this VisualElement root, string button) => root.Q<Button>(button).SendEvent(new ClickEvent());

        /// <summary>
        /// Returns how many frames were stepped; the condition is checked before each step, so one
        /// that already holds returns 0, and after max steps (4 s at the defaults) it throws.
        /// </summary>
        public static int StepUntil(Func<bool> done, float dt = 0.02f, int max = 200)
        {
            for (int i = 0; i < max; i++)
            {
                if (done()) return i;
                FrameRunner.Step(dt);
            }
            throw new TimeoutException("condition not reached");
        }

        /// <summary>
        /// Walks up from this source file's folder and then from the app base folder, returning the
        /// first ancestor path that contains the relative file.
        /// </summary>
        private static string RepoFile(string relative, [CallerFilePath] string here = "")
        {
            foreach (string start in new[] { Path.GetDirectoryName(here), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, relative))) return Path.Combine(dir.FullName, relative);
            throw new FileNotFoundException(relative);
        }
    }

    internal sealed class CountingScreen : ScreenBase
    {
        /// <summary>
        /// The screen's tree is a single Label named title, which ScreenStackTests query.
        /// </summary>
        public CountingScreen(string name) : base(UiKit.Uxml("<ui:Label name=\"title\" />")) => Name = name;

        public override string Name { get; }
        public int Attached { get; private set; }
        public int Disposed { get; private set; }

        protected override void OnAttached(VisualElement root) => Attached++;
        public override void Dispose() => Disposed++;
    }
}
