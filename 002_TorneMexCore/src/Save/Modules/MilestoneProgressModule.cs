using System;
using System.Collections.Generic;
using UnityEngine.Scripting;

namespace TorneMex.Core.Save.Modules
{
    /// <summary>
    /// Save module for milestone progress: which milestone IDs have been
    /// claimed, plus the permanent XP bonus bases per milestone.
    /// This module stores only mutable per-player progress.
    /// </summary>
    public sealed class MilestoneProgressModule : SaveModule<MilestoneProgressModule.ProgressData>
    {
        /// <summary>
        /// Kept for code stripping, because the module is created through reflection rather than
        /// referenced directly.
        /// </summary>
        [Preserve]
        public MilestoneProgressModule() { }

        /// <summary>
        /// Both collections start empty, so a fresh or reset module answers "not claimed" and base
        /// 0 without null checks.
        /// </summary>
        public sealed class ProgressData
        {
            public List<string> ClaimedIds { get; set; } = new();
            public Dictionary<string, float> MetaBases { get; set; } = new();
        }

        public override string ModuleId => "milestones";

        public bool IsClaimed(string milestoneId)
        {
            Validate(milestoneId);
            // This is a linear search on a list, and the list stays duplicate-free only because
            // Claim checks before adding.
            return Data.ClaimedIds.Contains(milestoneId);
        }

        /// <summary>Marks a milestone as claimed; idempotent. Returns true on first claim.</summary>
        public bool Claim(string milestoneId)
        {
            Validate(milestoneId);
            if (Data.ClaimedIds.Contains(milestoneId))
            {
                return false;
            }

            // Claim order is kept in the save, because the list is serialized as it stands.
            Data.ClaimedIds.Add(milestoneId);
            return true;
        }

        public float GetMetaBase(string milestoneId)
        {
            Validate(milestoneId);
            // A milestone with no stored base reads as 0, so "never set" and "set to 0" are
            // indistinguishable.
            return Data.MetaBases.TryGetValue(milestoneId, out float value) ? value : 0f;
        }

        public void SetMetaBase(string milestoneId, float value)
        {
            Validate(milestoneId);
            Data.MetaBases[milestoneId] = value;
        }

        private static void Validate(string id)
        {
            // Null and empty ids both throw, so a missing id surfaces at the call instead of being
            // stored as a key.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Milestone id required.", nameof(id));
            }
        }
    }
}
