/*
 * Three immutable payloads for a run's start, completion and failure, each set once by its
 * constructor. RunLifecycleHandler fires the start signal with the character id and the failure
 * signal with the run's total XP as its score.
 */
namespace TorneMex.Game.Run.Events
{
    public sealed class RunStartedSignal
    {
        public RunStartedSignal(string characterId)
        {
            CharacterId = characterId;
        }

        public string CharacterId { get; }
    }

    public sealed class RunCompletedSignal
    {
        public RunCompletedSignal(string characterId, int score)
        {
            CharacterId = characterId;
            Score = score;
        }

        public string CharacterId { get; }
        public int Score { get; }
    }

    public sealed class RunFailedSignal
    {
        public RunFailedSignal(string characterId, int score, string reason, float durationSeconds)
        {
            CharacterId = characterId;
            Score = score;
            Reason = reason;
            DurationSeconds = durationSeconds;
        }

        public string CharacterId { get; }
        public int Score { get; }
        public string Reason { get; }
        /// <summary>
        /// RunLifecycleHandler sets this to Time.time at death minus Time.time at Start, which is
        /// scaled time, so seconds spent in slow motion count at the reduced rate.
        /// </summary>
        public float DurationSeconds { get; }
    }
}
