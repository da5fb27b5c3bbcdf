// Stand-in for GameAnalyticsSDK (the GameAnalytics analytics service): nothing is sent anywhere; after Initialize,
// each event given while submission is enabled is kept in GameAnalytics.Recorded for tests and the example.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start = 1,
        Complete = 2,
        Fail = 3,
    }

    /// <summary>One event handed to the SDK: a progression (Status, Progression01/02, Score) or a design event (EventId, Value).</summary>
    public sealed class GAEvent
    {
        public string Kind;
        public GAProgressionStatus Status;
        public string Progression01;
        public string Progression02;
        public int? Score;
        public string EventId;
        public float? Value;

        public override string ToString() => Kind == "Design"
            ? $"Design {EventId}{(Value.HasValue ? $" = {Value}" : "")}"
            : $"Progression {Status} {Progression01}{(Progression02 != null ? ":" + Progression02 : "")}{(Score.HasValue ? $" score {Score}" : "")}";
    }

    public static class GameAnalytics
    {
        private static readonly List<GAEvent> _recorded = new();

        public static bool Initialized { get; private set; }
        public static bool EventSubmissionEnabled { get; private set; } = true;

        /// <summary>Stand-in API: the events kept since the last Reset.</summary>
        public static IReadOnlyList<GAEvent> Recorded => _recorded;

        /// <summary>Stand-in API: back to a fresh, uninitialised SDK with no events.</summary>
        public static void Reset()
        {
            _recorded.Clear();
            Initialized = false;
            EventSubmissionEnabled = true;
        }

        public static void Initialize() => Initialized = true;

        public static void SetEnabledEventSubmission(bool flag) => EventSubmissionEnabled = flag;

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02) =>
            Add(new GAEvent { Kind = "Progression", Status = progressionStatus, Progression01 = progression01, Progression02 = progression02 });

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score) =>
            Add(new GAEvent { Kind = "Progression", Status = progressionStatus, Progression01 = progression01, Progression02 = progression02, Score = score });

        public static void NewDesignEvent(string eventName) => Add(new GAEvent { Kind = "Design", EventId = eventName });

        public static void NewDesignEvent(string eventName, float eventValue) =>
            Add(new GAEvent { Kind = "Design", EventId = eventName, Value = eventValue });

        private static void Add(GAEvent e)
        {
            // The real SDK drops events before initialisation and while submission is off.
            if (!Initialized || !EventSubmissionEnabled) return;
            lock (_recorded) _recorded.Add(e);
        }
    }
}
