/*
 * Owns GameAnalytics startup and the player's telemetry consent, stored in PlayerPrefs as 1 or 0.
 * Initialization runs at most once, guarded by the static IsSdkInitialized flag, and is skipped in
 * the editor. Event submission is set from stored consent at initialization and changed whenever
 * consent is granted or revoked.
 */
using TorneMex.Core.Utils;
using GameAnalyticsSDK;
using UnityEngine;

namespace TorneMex.Core.Telemetry
{
    public sealed class GameAnalyticsTelemetryService : MonoSingleton<GameAnalyticsTelemetryService>
    {
        private const string ConsentKey = "ga_consent_granted";

        public static bool IsSdkInitialized { get; private set; }

        public bool HasConsent => PlayerPrefs.GetInt(ConsentKey, 0) == 1;

        void Start() => EnsureInitialized();

        public static bool TryEnsureInitialized()
        {
            if (IsSdkInitialized)
                return true;

            if (Instance is null)
                return false;

            Instance.EnsureInitialized();
            return IsSdkInitialized;
        }

        public void EnsureInitialized()
        {
            if (IsSdkInitialized)
                return;

            if (Application.isEditor) return;

            GameAnalytics.Initialize();
            GameAnalytics.SetEnabledEventSubmission(HasConsent);
            IsSdkInitialized = true;
        }

        public void GrantConsent()
        {
            EnsureInitialized();
            PlayerPrefs.SetInt(ConsentKey, 1);
            PlayerPrefs.Save();
            // Consent is saved even when the SDK is not initialized; a later initialization then
            // applies it through HasConsent.
            if (IsSdkInitialized)
            {
                GameAnalytics.SetEnabledEventSubmission(true);
            }
        }

        public void RevokeConsent()
        {
            EnsureInitialized();
            PlayerPrefs.SetInt(ConsentKey, 0);
            PlayerPrefs.Save();
            if (IsSdkInitialized)
            {
                GameAnalytics.SetEnabledEventSubmission(false);
            }
        }
    }
}
