/*
 * Keeps the player's completed achievement ids as a list inside this module's persisted data,
 * stored under the module id "achievements". Callers check an id with IsCompleted and record one
 * with Complete. Both methods reject null or empty ids with an ArgumentException.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Scripting;

namespace TorneMex.Core.Save.Modules
{
    public sealed class AchievementsModule : SaveModule<AchievementsModule.AchievementsData>
    {
        [Preserve]
        public AchievementsModule()
        {
        }

        public override string ModuleId => "achievements";

        public IReadOnlyList<string> CompletedIds => Data.CompletedIds;

        public bool IsCompleted(string achievementId)
        {
            if (string.IsNullOrEmpty(achievementId))
            {
                throw new ArgumentException("Achievement id required.", nameof(achievementId));
            }

            // The comparison is ordinal and case-sensitive, so "Boss1" and "boss1" are different
            // ids. The lookup is a linear scan of the list.
            return Data.CompletedIds.Contains(achievementId);
        }

        /// <summary>Marks an achievement complete. Returns true if it was newly added.</summary>
        public bool Complete(string achievementId)
        {
            if (string.IsNullOrEmpty(achievementId))
            {
                throw new ArgumentException("Achievement id required.", nameof(achievementId));
            }

            // Checking first keeps each id in the list once, so completing the same id again
            // returns false and adds nothing.
            if (Data.CompletedIds.Contains(achievementId))
            {
                return false;
            }

            Data.CompletedIds.Add(achievementId);
            return true;
        }

        public sealed class AchievementsData
        {
            public List<string> CompletedIds { get; set; } = new List<string>();
        }
    }
}
