/*
 * Contract for analytics: a consent flag that can be granted or revoked, progression events with a
 * start, complete or fail status, up to two progression names and an optional score, and design
 * events with an optional value.
 */
namespace TorneMex.Core.Telemetry
{
    public enum TelemetryProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public interface ITelemetryService
    {
        bool HasConsent { get; }
        void GrantConsent();
        void RevokeConsent();

        void TrackProgression(
            TelemetryProgressionStatus status,
            string progression1,
            string progression2 = null,
            int? score = null);

        void TrackDesign(string eventId, float? value = null);
    }
}
