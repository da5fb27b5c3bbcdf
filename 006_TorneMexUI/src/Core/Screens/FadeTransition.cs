/*
 * Screen transition asset that marks a screen's root with an enter or exit USS class, which USS
 * can style, then waits a fixed duration in unscaled time. ScreenStack calls PlayOutAsync before
 * it detaches a screen and PlayInAsync after it attaches one.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Screens
{
    [CreateAssetMenu(
        menuName = "TorneMex/UI/Screen Transition (Fade)",
        fileName = "FadeTransition")]
    public sealed class FadeTransition : ScriptableObject, IScreenTransition
    {
        private const string EnterClass = "screen-transition--in";
        private const string ExitClass = "screen-transition--out";

        [SerializeField]
        private float _durationSeconds = 0.18f;

        public async UniTask PlayInAsync(VisualElement target, CancellationToken ct)
        {
            target.AddToClassList(EnterClass);
            try
            {
                // The enter class stays for one frame so the panel draws the starting state before
                // the class is removed.
                await UniTask.NextFrame(ct);
            }
            finally
            {
                // Removed on cancellation too, so the screen is never left in its faded-in-from style.
                target.RemoveFromClassList(EnterClass);
            }
            await Wait(ct);
        }

        public async UniTask PlayOutAsync(VisualElement target, CancellationToken ct)
        {
            target.AddToClassList(ExitClass);
            try
            {
                await Wait(ct);
            }
            finally
            {
                target.RemoveFromClassList(ExitClass);
            }
        }

        private UniTask Wait(CancellationToken ct)
        {
            // The default of 0.18 seconds elapses in unscaled time, so it still runs while the
            // game is paused; zero or less finishes at once.
            if (_durationSeconds <= 0f)
            {
                return UniTask.CompletedTask;
            }

            return UniTask.Delay(
                TimeSpan.FromSeconds(_durationSeconds),
                DelayType.UnscaledDeltaTime,
                cancellationToken: ct);
        }
    }
}
