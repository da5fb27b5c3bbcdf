/*
 * Hides scene changes behind a full-screen UI Toolkit overlay: the coroutine shows the overlay,
 * fades it to opaque, loads the scene, waits a frame, fades it to clear and hides it. The
 * _isLoading flag stays set for the whole coroutine, so a LoadScene call during a transition is
 * dropped rather than queued. Start must have found the "loading-overlay" element before any load
 * runs.
 */
using System.Collections;
using TorneMex.Core.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

namespace TorneMex.Core.SceneManagement
{
    /// <summary>
    /// DontDestroyOnLoad MonoBehaviour that fades a UIElements overlay to hide scene transitions.
    /// Uses DOTween for the fade and a full-screen Document for the overlay.
    /// </summary>
    public sealed class SceneLoader : MonoSingleton<SceneLoader>, ISceneLoader
    {
        private const float FADE_DURATION = 0.25f;

        [SerializeField] private UIDocument _overlayDocument;

        private bool _isLoading;
        private VisualElement _overlay;

        void Start()
        {
            _overlay = _overlayDocument.rootVisualElement.Q("loading-overlay");
            _overlay.style.opacity = 0f;
            _overlay.style.display = DisplayStyle.None;
        }

        public void LoadMainMenu()
        {
            LoadScene("MainMenu");
        }

        public void LoadScene(string sceneName)
        {
            if (_isLoading) return;
            StartCoroutine(LoadRoutine(sceneName));
        }

        private IEnumerator LoadRoutine(string sceneName)
        {
            _isLoading = true;
            bool fadeDone;

            // Fade in (opaque)
            _overlay.style.display = DisplayStyle.Flex;
            fadeDone = false;
            // Reading resolvedStyle.opacity makes each fade start from the value currently
            // rendered.
            DOTween.To(
                    () => _overlay.resolvedStyle.opacity,
                    v => _overlay.style.opacity = v,
                    1f, FADE_DURATION)
                .SetUpdate(true)
                .OnComplete(() => fadeDone = true);
            yield return new WaitUntil(() => fadeDone);

            SceneManager.LoadScene(sceneName);
            // SceneManager.LoadScene completes on the next frame, so this wait lets the new scene
            // appear before the fade-out begins.
            yield return null;

            // Fade out (clear)
            fadeDone = false;

            DOTween.To(
                    () => _overlay.resolvedStyle.opacity,
                    v => _overlay.style.opacity = v,
                    0f, FADE_DURATION)
                .SetUpdate(true)
                .OnComplete(() => fadeDone = true);
            yield return new WaitUntil(() => fadeDone);

            _overlay.style.display = DisplayStyle.None;
            _isLoading = false;
        }
    }
}
