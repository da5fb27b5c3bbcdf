/*
 * Serializable save profile holding gold, a slot id, lifetime run counters, and the achievements,
 * cards, characters and milestones the player has. Each list of asset references is paired with a
 * list of string ids for entries that could not be matched to an asset. Meta-milestone progress
 * follows the same pattern, with orphan entries keyed by id instead of asset.
 */
using System;
using System.Collections.Generic;
using TorneMex.Cards.Spell.Data;
using TorneMex.Core.Progression.Achievements;
using TorneMex.Core.Progression.Characters;
using TorneMex.Game.Milestones.Data;
using UnityEngine;

namespace TorneMex.Game.Save.Data
{
    [Serializable]
    public sealed class SaveProfileData
    {
        public int Gold;
        /// <summary>
        /// New profiles use the slot id "default" unless one is assigned.
        /// </summary>
        public string SlotId = "default";
        public RunStatsBlock RunStats = new();

        /// <summary>
        /// Completed achievements are kept as asset references; unmatched ids go to the orphan list
        /// below rather than being dropped.
        /// </summary>
        public List<AchievementSO> CompletedAchievements = new();
        public List<string> OrphanAchievementIds = new();
        public List<SpellCardSO> UnlockedCards = new();
        public List<string> OrphanCardIds = new();
        public List<CharacterSO> UnlockedCharacters = new();
        public List<string> OrphanCharacterIds = new();

        public List<MilestoneSO> ClaimedMilestones = new();
        public List<string> OrphanClaimedMilestoneIds = new();

        /// <summary>
        /// Each entry pairs a milestone asset with a float progress value.
        /// </summary>
        public List<MetaMilestoneProgressEntry> MetaMilestoneProgress = new();
        public List<MetaMilestoneOrphanEntry> OrphanMetaMilestoneProgress = new();

        // Forward-tolerance: blocks whose Type isn't registered in this build, preserved verbatim.
        public List<UnknownSaveModuleBlock> UnknownModules = new();
    }

    [Serializable]
    public sealed class RunStatsBlock
    {
        /// <summary>
        /// Cumulative counters across all runs, not per-run values.
        /// </summary>
        public int TotalRunsStarted;
        public int TotalRunsCompleted;
        public int TotalRunsFailed;
        public int TotalKills;
        public int TotalXpCollected;
        public int HighestLevel;
    }

    [Serializable]
    public sealed class MetaMilestoneProgressEntry
    {
        public MilestoneSO Milestone;
        public float Value;
    }

    [Serializable]
    public sealed class MetaMilestoneOrphanEntry
    {
        public string MilestoneId = "";
        public float Value;
    }

    [Serializable]
    public sealed class UnknownSaveModuleBlock
    {
        public string ModuleId = "";
        /// <summary>
        /// Defaults to version 1 with an empty JSON object, so a freshly created block still holds
        /// valid JSON.
        /// </summary>
        public int Version = 1;
        public string Json = "{}";
    }
}
