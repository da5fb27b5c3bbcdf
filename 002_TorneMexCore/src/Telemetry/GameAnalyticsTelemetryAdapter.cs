/*
 * Implements ITelemetryService over the GameAnalytics SDK via the GameAnalyticsTelemetryService
 * singleton. The constructor attempts SDK initialization; consent calls are forwarded to the
 * singleton and do nothing, or report no consent, when it does not exist. Tracking methods return
 * silently until the SDK is initialized, then map the status and choose the SDK overload by
 * whether the optional score or value is present.
 */
using GameAnalyticsSDK;
using UnityEngine.Scripting;

namespace TorneMex.Core.Telemetry
{
    public sealed class GameAnalyticsTelemetryAdapter : ITelemetryService
    {
        [Preserve]
        public GameAnalyticsTelemetryAdapter() => GameAnalyticsTelemetryService.TryEnsureInitialized();

        public bool HasConsent => GameAnalyticsTelemetryService.Instance != null && GameAnalyticsTelemetryService.Instance.HasConsent;
        public void GrantConsent() { if (GameAnalyticsTelemetryService.Instance != null) GameAnalyticsTelemetryService.Instance.GrantConsent(); }
        public void RevokeConsent() { if (GameAnalyticsTelemetryService.Instance != null) GameAnalyticsTelemetryService.Instance.RevokeConsent(); }

        public void TrackProgression(TelemetryProgressionStatus status, string progression1, string progression2 = null, int? score = null)
        {
            if (!GameAnalyticsTelemetryService.IsSdkInitialized) return;

            var gaStatus = status switch
            {
                TelemetryProgressionStatus.Start => GAProgressionStatus.Start,
                TelemetryProgressionStatus.Complete => GAProgressionStatus.Complete,
                TelemetryProgressionStatus.Fail => GAProgressionStatus.Fail,
                _ => GAProgressionStatus.Start
            };

            // The score overload is used only when a score exists, so an absent score is omitted
            // rather than passed as zero.
            if (score.HasValue)
            {
                GameAnalytics.NewProgressionEvent(gaStatus, progression1, progression2, score.Value);
            }
            else
            {
                GameAnalytics.NewProgressionEvent(gaStatus, progression1, progression2);
            }
        }

        public void TrackDesign(string eventId, float? value = null)
        {
            if (!GameAnalyticsTelemetryService.IsSdkInitialized) return;

            if (value.HasValue)
            {
                GameAnalytics.NewDesignEvent(eventId, value.Value);
            }
            else
            {
                GameAnalytics.NewDesignEvent(eventId);
            }
        }
    }
}
