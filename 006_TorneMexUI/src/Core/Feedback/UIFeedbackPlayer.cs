/*
 * Applies UIFeedback assets to one host element by adding or removing their USS class on the host
 * or on a named child. Set turns the class on or off and leaves it that way. PlayOneShotAsync adds
 * the class, waits the configured time, then takes it off.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine.UIElements;

namespace TorneMex.UI.Core.Feedback
{
    public sealed class UIFeedbackPlayer
    {
        private readonly VisualElement _host;

        public UIFeedbackPlayer(VisualElement host)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
        }

        public void Set(UIFeedback feedback, bool on)
        {
            VisualElement target = ResolveTarget(feedback);
            if (on)
            {
                target.AddToClassList(feedback.UssClass);
            }
            else
            {
                target.RemoveFromClassList(feedback.UssClass);
            }
        }

        public async UniTask PlayOneShotAsync(
            UIFeedback feedback,
            CancellationToken ct = default)
        {
            VisualElement target = ResolveTarget(feedback);
            // The removal sits in finally, so a cancelled token or a failed delay still takes the
            // class off.
            target.AddToClassList(feedback.UssClass);
            try
            {
                if (feedback.AutoRevertSeconds > 0f)
                {
                    // Unscaled time keeps the pulse running while Time.timeScale is zero.
                    DelayType delayType = feedback.UseUnscaledTime
                        ? DelayType.UnscaledDeltaTime
                        : DelayType.DeltaTime;
                    await UniTask.Delay(
                        TimeSpan.FromSeconds(feedback.AutoRevertSeconds),
                        delayType,
                        cancellationToken: ct);
                }
            }
            finally
            {
                target.RemoveFromClassList(feedback.UssClass);
            }
        }

        private VisualElement ResolveTarget(UIFeedback feedback)
        {
            if (feedback == null)
            {
                throw new ArgumentNullException(nameof(feedback));
            }

            // An empty or null name targets the host itself; any other name is looked up under the
            // host with Require.
            return string.IsNullOrEmpty(feedback.TargetElementName)
                ? _host
                : _host.Require(feedback.TargetElementName);
        }
    }
}
