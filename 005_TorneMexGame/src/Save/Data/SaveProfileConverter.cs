/*
 * Converts between an in-memory save profile and a module-based save envelope, in both directions.
 * FromEnvelope walks the envelope's module entries and deserializes each known module id into its
 * data type. It resolves the stored string ids against lookup tables of assets supplied by the
 * caller. Ids that match no asset go into the profile's orphan lists, and modules with an
 * unrecognised id are kept as raw JSON blocks. ToEnvelope rebuilds the five known modules from the
 * profile, merging resolved ids back with their orphans, then appends the kept unknown modules, so
 * data the current tables don't recognise is written back out. Id lists are sorted ordinally on
 * both paths, so stored order does not depend on input order.
 */
using System;
using System.Collections.Generic;
using TorneMex.Cards.Spell.Data;
using TorneMex.Core.Progression.Achievements;
using TorneMex.Core.Progression.Characters;
using TorneMex.Core.Save;
using TorneMex.Core.Save.Data;
using TorneMex.Core.Save.Modules;
using TorneMex.Game.Milestones.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorneMex.Game.Save.Data
{
    public static class SaveProfileConverter
    {
        /// <summary>
        /// Module ids that FromEnvelope switches on and ToEnvelope writes; an entry whose id
        /// matches none of these is treated as unknown and kept verbatim.
        /// </summary>
        private const string MetaCurrencyId = "meta_currency";
        private const string AchievementsId = "achievements";
        private const string UnlocksId = "unlocks";
        private const string RunStatsId = "run_stats";
        private const string MilestonesId = "milestones";
        /// <summary>
        /// Version stamped on each module that ToEnvelope builds itself; unknown modules are
        /// written back with the version they were read with.
        /// </summary>
        private const int DefaultModuleVersion = 1;

        /// <summary>
        /// Fills target from the envelope's modules. Only modules present in the envelope assign
        /// their fields, so a missing module leaves target's existing values untouched. The orphan
        /// lists and UnknownModules are appended to, never cleared, so target is expected to start
        /// empty. If a module id appears twice, the later entry replaces the resolved list, while
        /// its orphans are added on top of the earlier ones.
        /// </summary>
        public static void FromEnvelope(
            SaveFileEnvelope envelope,
            string slotId,
            SaveProfileData target,
            IReadOnlyDictionary<string, SpellCardSO> cards,
            IReadOnlyDictionary<string, CharacterSO> characters,
            IReadOnlyDictionary<string, AchievementSO> achievements,
            IReadOnlyDictionary<string, MilestoneSO> milestones)
        {
            if (envelope == null) throw new ArgumentNullException(nameof(envelope));
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (cards == null) throw new ArgumentNullException(nameof(cards));
            if (characters == null) throw new ArgumentNullException(nameof(characters));
            if (achievements == null) throw new ArgumentNullException(nameof(achievements));
            if (milestones == null) throw new ArgumentNullException(nameof(milestones));
            // Whitespace-only slot ids are rejected as well as null or empty ones, so "  " throws
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(slotId)) throw new ArgumentException("Slot id required.", nameof(slotId));

            target.SlotId = slotId;

            foreach (var entry in envelope.Modules)
            {
                // A null entry in the module list is skipped instead of failing the whole load.
                if (entry == null) continue;
                switch (entry.ModuleId)
                {
                    case MetaCurrencyId:
                        // Deserialize returns a default-constructed data object for null data, so
                        // an empty module still sets Gold, to that object's default.
                        var currency = Deserialize<MetaCurrencyModule.MetaCurrencyData>(entry.Data, entry.ModuleId);
                        target.Gold = currency.Gold;
                        break;
                    case AchievementsId:
                        var achData = Deserialize<AchievementsModule.AchievementsData>(entry.Data, entry.ModuleId);
                        // Resolve appends ids with no matching asset to the orphan list, which is
                        // then sorted so orphans are held in ordinal order.
                        target.CompletedAchievements =
                            Resolve(achData.CompletedIds, achievements, target.OrphanAchievementIds);
                        SortOrphans(target.OrphanAchievementIds);
                        break;
                    case UnlocksId:
                        var unlocks = Deserialize<UnlocksModule.UnlocksData>(entry.Data, entry.ModuleId);
                        // Cards and characters come from the same module but keep separate orphan
                        // lists.
                        target.UnlockedCards =
                            Resolve(unlocks.UnlockedCards, cards, target.OrphanCardIds);
                        target.UnlockedCharacters =
                            Resolve(unlocks.UnlockedCharacters, characters, target.OrphanCharacterIds);
                        SortOrphans(target.OrphanCardIds);
                        SortOrphans(target.OrphanCharacterIds);
                        break;
                    case RunStatsId:
                        var stats = Deserialize<RunStatsModule.RunStatsData>(entry.Data, entry.ModuleId);
                        // Stats are copied field by field into a fresh block, replacing any block
                        // target already had.
                        target.RunStats = new RunStatsBlock {
                            TotalRunsStarted = stats.TotalRunsStarted,
                            TotalRunsCompleted = stats.TotalRunsCompleted,
                            TotalRunsFailed = stats.TotalRunsFailed,
                            TotalKills = stats.TotalKills,
                            TotalXpCollected = stats.TotalXpCollected,
                            HighestLevel = stats.HighestLevel
                        };
                        break;
                    case MilestonesId:
                        var milestoneData =
                            Deserialize<MilestoneProgressModule.ProgressData>(entry.Data, entry.ModuleId);
                        // Claimed ids and meta progress share the milestone lookup but have
                        // separate orphan lists; meta orphans keep their float value alongside the
                        // id.
                        target.ClaimedMilestones = Resolve(milestoneData.ClaimedIds, milestones,
                            target.OrphanClaimedMilestoneIds);
                        SortOrphans(target.OrphanClaimedMilestoneIds);
                        target.MetaMilestoneProgress = ResolveMetaProgress(
                            milestoneData.MetaBases,
                            milestones,
                            target.OrphanMetaMilestoneProgress);
                        // ResolveMetaProgress keeps the dictionary's enumeration order, so the
                        // resolved entries and the orphans are both sorted by id here.
                        SortMetaProgress(target.MetaMilestoneProgress);
                        SortMetaOrphans(target.OrphanMetaMilestoneProgress);
                        break;
                    default:
                        // The module is stored as compact JSON text, and null data becomes the
                        // text "null", which ToEnvelope parses back into a JSON null token.
                        target.UnknownModules.Add(new UnknownSaveModuleBlock {
                            ModuleId = entry.ModuleId,
                            Version = entry.Version,
                            Json = entry.Data?.ToString(Formatting.None) ?? "null"
                        });
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a new envelope at the current envelope version: the five known modules in fixed
        /// order, then the unknown modules in their stored order. Where FromEnvelope skips null
        /// entries and empty ids, this method throws InvalidOperationException on nulls, empty ids,
        /// duplicate ids or malformed unknown JSON. An export therefore fails as a whole rather
        /// than dropping entries.
        /// </summary>
        public static SaveFileEnvelope ToEnvelope(SaveProfileData profile)
        {
            if (profile == null) throw new ArgumentNullException(nameof(profile));

            // Each id list is Emit's validated asset ids merged with the matching orphan list. For
            // example, cards "sword" and "axe" plus the orphan "bow" are written as ["axe", "bow",
            // "sword"]. Meta milestone progress is written as a single id-to-value map that holds
            // both resolved and orphan entries.
            var envelope = new SaveFileEnvelope {
                Version = SaveMigrator.CurrentEnvelopeVersion,
                Modules = new List<SaveModuleEntry> {
                    Module(MetaCurrencyId, new MetaCurrencyModule.MetaCurrencyData {
                        Gold = profile.Gold
                    }),
                    Module(AchievementsId, new AchievementsModule.AchievementsData {
                        CompletedIds = MergeIds(
                            Emit(profile.CompletedAchievements, "CompletedAchievements"),
                            profile.OrphanAchievementIds,
                            "CompletedAchievements")
                    }),
                    Module(UnlocksId, new UnlocksModule.UnlocksData {
                        UnlockedCards = MergeIds(
                            Emit(profile.UnlockedCards, "UnlockedCards"),
                            profile.OrphanCardIds,
                            "UnlockedCards"),
                        UnlockedCharacters = MergeIds(
                            Emit(profile.UnlockedCharacters, "UnlockedCharacters"),
                            profile.OrphanCharacterIds,
                            "UnlockedCharacters")
                    }),
                    Module(RunStatsId, new RunStatsModule.RunStatsData {
                        TotalRunsStarted = profile.RunStats.TotalRunsStarted,
                        TotalRunsCompleted = profile.RunStats.TotalRunsCompleted,
                        TotalRunsFailed = profile.RunStats.TotalRunsFailed,
                        TotalKills = profile.RunStats.TotalKills,
                        TotalXpCollected = profile.RunStats.TotalXpCollected,
                        HighestLevel = profile.RunStats.HighestLevel
                    }),
                    Module(MilestonesId, new MilestoneProgressModule.ProgressData {
                        ClaimedIds = MergeIds(
                            Emit(profile.ClaimedMilestones, "ClaimedMilestones"),
                            profile.OrphanClaimedMilestoneIds,
                            "ClaimedMilestones"),
                        MetaBases = EmitMetaProgress(
                            profile.MetaMilestoneProgress,
                            profile.OrphanMetaMilestoneProgress)
                    })
                }
            };

            foreach (var unknown in profile.UnknownModules)
            {
                // Unknown blocks are checked like the id lists: a null block or an empty id stops
                // the export.
                if (unknown == null)
                    throw new InvalidOperationException(
                        "SaveProfile: null UnknownSaveModuleBlock encountered while emitting UnknownModules.");
                if (string.IsNullOrEmpty(unknown.ModuleId))
                    throw new InvalidOperationException(
                        "SaveProfile: UnknownSaveModuleBlock has empty ModuleId. Assign the id before exporting.");

                JToken data;
                try
                {
                    // Null or empty Json is written as an empty JSON object, not as a null token.
                    data = string.IsNullOrEmpty(unknown.Json)
                        ? new JObject()
                        : JToken.Parse(unknown.Json);
                }
                catch (JsonException ex)
                {
                    // The parse error is rethrown with the module id in the message and the
                    // original exception kept as the inner exception.
                    throw new InvalidOperationException(
                        $"Unknown module '{unknown.ModuleId}' has malformed JSON.", ex);
                }

                envelope.Modules.Add(new SaveModuleEntry {
                    ModuleId = unknown.ModuleId,
                    Version = unknown.Version,
                    Data = data
                });
            }

            return envelope;
        }

        /// <summary>
        /// Wraps a module data object as an entry at DefaultModuleVersion, serializing it to a
        /// JToken with Json.NET's default serializer.
        /// </summary>
        private static SaveModuleEntry Module(string id, object data) => new SaveModuleEntry {
            ModuleId = id,
            Version = DefaultModuleVersion,
            Data = JToken.FromObject(data)
        };

        /// <summary>
        /// Maps each stored id to its asset through map. Null or empty ids are dropped outright. An
        /// id that is missing from map, or that maps to a null asset, is appended to unresolved in
        /// input order. Because T is constrained to UnityEngine.Object, the null check uses Unity's
        /// equality, so a destroyed asset also counts as null. A repeated id resolves to the same
        /// asset twice, and Emit rejects that on export.
        /// </summary>
        private static List<T> Resolve<T>(
            IEnumerable<string> ids,
            IReadOnlyDictionary<string, T> map,
            List<string> unresolved)
            where T : UnityEngine.Object, ISaveIdentifiable
        {
            var resolved = new List<T>();
            if (ids == null) return resolved;
            foreach (var id in ids)
            {
                if (string.IsNullOrEmpty(id)) continue;
                if (map.TryGetValue(id, out var obj) && obj != null)
                    resolved.Add(obj);
                else
                    unresolved.Add(id);
            }
            // Ordinal comparison keeps the order independent of culture; for example "Zeta" sorts
            // before "alpha" because uppercase letters have lower code points.
            resolved.Sort((a, b) => StringComparer.Ordinal.Compare(a.SaveId, b.SaveId));
            return resolved;
        }

        /// <summary>
        /// Applies Resolve's split to the id-to-value map of meta milestone progress. Matched ids
        /// become entries that point at the milestone asset. Unmatched ids become orphan entries
        /// that carry the id and its value, so the value is still written on export. The result is
        /// not sorted here; FromEnvelope sorts it afterwards.
        /// </summary>
        private static List<MetaMilestoneProgressEntry> ResolveMetaProgress(
            IReadOnlyDictionary<string, float> metaBases,
            IReadOnlyDictionary<string, MilestoneSO> milestones,
            List<MetaMilestoneOrphanEntry> orphans)
        {
            var resolved = new List<MetaMilestoneProgressEntry>();
            if (metaBases == null) return resolved;
            foreach (var kvp in metaBases)
            {
                if (string.IsNullOrEmpty(kvp.Key)) continue;
                if (milestones.TryGetValue(kvp.Key, out var so) && so != null)
                {
                    resolved.Add(new MetaMilestoneProgressEntry { Milestone = so, Value = kvp.Value });
                }
                else
                {
                    orphans.Add(new MetaMilestoneOrphanEntry {
                        MilestoneId = kvp.Key,
                        Value = kvp.Value
                    });
                }
            }
            return resolved;
        }

        /// <summary>
        /// Turns assets back into their SaveIds in input order and validates them on the way. A
        /// null slot, an empty SaveId, or a SaveId already seen throws, and categoryLabel names the
        /// list in the message. The seen check is ordinal, so "Axe" and "axe" count as distinct.
        /// Sorting is left to MergeIds.
        /// </summary>
        private static List<string> Emit<T>(IEnumerable<T> items, string categoryLabel)
            where T : UnityEngine.Object, ISaveIdentifiable
        {
            var ids = new List<string>();
            var seen = new HashSet<string>(StringComparer.Ordinal);
            foreach (var item in items)
            {
                if (item == null)
                    throw new InvalidOperationException(
                        $"SaveProfile: null SO entry encountered while emitting {categoryLabel}. " +
                        "Remove or assign the slot before exporting.");
                var saveId = item.SaveId;
                if (string.IsNullOrEmpty(saveId))
                    throw new InvalidOperationException(
                        $"SaveProfile: {categoryLabel} '{item.name}' has empty SaveId. Author the id before exporting.");
                if (!seen.Add(saveId))
                    throw new InvalidOperationException(
                        $"Duplicate save id '{saveId}' in {categoryLabel}.");
                ids.Add(saveId);
            }
            return ids;
        }

        /// <summary>
        /// Appends the orphans to the resolved ids and sorts the result ordinally. An orphan that
        /// is empty, repeats an earlier orphan, or equals a resolved id throws, so each id appears
        /// once in the output. For example, resolved ["axe"] with orphans ["axe"] fails on the
        /// collision.
        /// </summary>
        private static List<string> MergeIds(List<string> resolved, List<string> orphans, string categoryLabel)
        {
            var seen = new HashSet<string>(resolved, StringComparer.Ordinal);
            var combined = new List<string>(resolved.Count + orphans.Count);
            combined.AddRange(resolved);
            foreach (var orphan in orphans)
            {
                if (string.IsNullOrEmpty(orphan))
                    throw new InvalidOperationException(
                        $"SaveProfile: orphan id list for {categoryLabel} contains empty entry. Remove before exporting.");
                if (!seen.Add(orphan))
                    throw new InvalidOperationException(
                        $"SaveProfile: orphan id '{orphan}' in {categoryLabel} collides with a resolved SO SaveId.");
                combined.Add(orphan);
            }
            combined.Sort(StringComparer.Ordinal);
            return combined;
        }

        /// <summary>
        /// Builds the id-to-value map for meta progress, adding resolved entries first and then
        /// orphans. It applies the same null, empty-id and collision checks as Emit and MergeIds.
        /// The pairs are gathered in a SortedDictionary so they are copied into the returned
        /// Dictionary in ordinal key order.
        /// </summary>
        private static Dictionary<string, float> EmitMetaProgress(
            List<MetaMilestoneProgressEntry> entries,
            List<MetaMilestoneOrphanEntry> orphans)
        {
            var sorted = new SortedDictionary<string, float>(StringComparer.Ordinal);
            foreach (var entry in entries)
            {
                if (entry == null)
                    throw new InvalidOperationException(
                        "SaveProfile: null entry encountered while emitting MetaMilestoneProgress.");
                if (entry.Milestone == null)
                    throw new InvalidOperationException(
                        "SaveProfile: MetaMilestoneProgress entry has null Milestone reference. Assign the slot before exporting.");
                var saveId = entry.Milestone.SaveId;
                if (string.IsNullOrEmpty(saveId))
                    throw new InvalidOperationException(
                        $"SaveProfile: {entry.Milestone.name} in MetaMilestoneProgress has empty SaveId.");
                if (sorted.ContainsKey(saveId))
                    throw new InvalidOperationException(
                        $"Duplicate save id '{saveId}' in MetaMilestoneProgress.");
                sorted.Add(saveId, entry.Value);
            }
            foreach (var orphan in orphans)
            {
                if (orphan == null)
                    throw new InvalidOperationException(
                        "SaveProfile: null entry encountered while emitting OrphanMetaMilestoneProgress.");
                if (string.IsNullOrEmpty(orphan.MilestoneId))
                    throw new InvalidOperationException(
                        "SaveProfile: OrphanMetaMilestoneProgress entry has empty MilestoneId.");
                if (sorted.ContainsKey(orphan.MilestoneId))
                    throw new InvalidOperationException(
                        $"SaveProfile: orphan meta milestone id '{orphan.MilestoneId}' collides with a resolved Milestone SaveId.");
                sorted.Add(orphan.MilestoneId, orphan.Value);
            }
            return new Dictionary<string, float>(sorted, StringComparer.Ordinal);
        }

        /// <summary>
        /// Converts a module's JSON to its data type. A missing token, a JSON null, or a conversion
        /// that yields null all give a fresh default instance, so callers never receive null.
        /// Json.NET errors are rethrown as InvalidOperationException naming the module id.
        /// </summary>
        private static T Deserialize<T>(JToken data, string moduleId)
            where T : class, new()
        {
            var token = data ?? JValue.CreateNull();
            if (token.Type == JTokenType.Null) return new T();
            try
            {
                return token.ToObject<T>() ?? new T();
            }
            catch (JsonException ex)
            {
                throw new InvalidOperationException($"Module '{moduleId}' has malformed JSON.", ex);
            }
        }

        /// <summary>
        /// Sorts orphan ids in place with ordinal comparison, so the order does not depend on
        /// culture.
        /// </summary>
        private static void SortOrphans(List<string> orphans) =>
            orphans.Sort(StringComparer.Ordinal);

        /// <summary>
        /// The entries come from ResolveMetaProgress, which adds only entries with a non-null
        /// Milestone, so the comparer reads Milestone.SaveId directly.
        /// </summary>
        private static void SortMetaProgress(List<MetaMilestoneProgressEntry> list) =>
            list.Sort((a, b) => StringComparer.Ordinal.Compare(a.Milestone.SaveId, b.Milestone.SaveId));

        private static void SortMetaOrphans(List<MetaMilestoneOrphanEntry> list) =>
            list.Sort((a, b) => StringComparer.Ordinal.Compare(a.MilestoneId, b.MilestoneId));
    }
}
