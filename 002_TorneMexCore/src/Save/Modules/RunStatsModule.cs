/*
 * Accumulates totals across runs in a save module. Run starts are counted separately, and each
 * finished run adds its kills and XP, bumps either the completed or the failed count, and raises
 * the highest level reached.
 */
using TorneMex.Core.Save.Data;
using UnityEngine.Scripting;

namespace TorneMex.Core.Save.Modules
{
    /// <summary>
    /// Cumulative cross-run statistics.
    /// </summary>
    public sealed class RunStatsModule : SaveModule<RunStatsModule.RunStatsData>
    {
        [Preserve] public RunStatsModule() { }

        public sealed class RunStatsData
        {
            public int TotalRunsStarted { get; set; }
            public int TotalRunsCompleted { get; set; }
            public int TotalRunsFailed { get; set; }
            public int TotalKills { get; set; }
            public int TotalXpCollected { get; set; }
            public int HighestLevel { get; set; }
        }

        public override string ModuleId => "run_stats";

        /// <summary>
        /// Read-only views; only the two methods below change the stored values.
        /// </summary>
        public int TotalRunsStarted => Data.TotalRunsStarted;
        public int TotalRunsCompleted => Data.TotalRunsCompleted;
        public int TotalRunsFailed => Data.TotalRunsFailed;
        public int TotalKills => Data.TotalKills;
        public int TotalXpCollected => Data.TotalXpCollected;
        public int HighestLevel => Data.HighestLevel;

        /// <summary>Call when a run begins.</summary>
        public void IncrementRunsStarted()
        {
            Data.TotalRunsStarted++;
        }

        /// <summary>Call when a run ends (game over or completion).</summary>
        public void RecordRunEnd(RunStats stats)
        {
            // Exactly one outcome counter rises per call.
            if (stats.Completed)
            {
                Data.TotalRunsCompleted++;
            }
            else
            {
                Data.TotalRunsFailed++;
            }

            Data.TotalKills += stats.TotalKills;
            Data.TotalXpCollected += stats.TotalXp;
            // Kept as a maximum: a highest of 7 and a run ending at level 5 leaves 7, while a run
            // at level 9 sets 9.
            if (stats.CurrentLevel > Data.HighestLevel)
            {
                Data.HighestLevel = stats.CurrentLevel;
            }
        }
    }
}
