namespace TorneMex.Core.Save.Data
{
    /// <summary>
    /// Snapshot passed on run end for cross-run statistics.
    /// </summary>
    public struct RunStats
    {
        /// <summary>
        /// Only TotalXp, CurrentLevel, TotalKills and Completed feed RunStatsModule; the other
        /// fields do not.
        /// </summary>
        public int TotalXp { get; set; }
        public int CurrentLevel { get; set; }
        public int TotalKills { get; set; }
        public int SpellCardsDrawn { get; set; }
        public float DurationSeconds { get; set; }
        public bool Completed { get; set; }
    }
}
