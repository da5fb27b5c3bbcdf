/*
 * Tests SaveProfileConverter, which maps a save file envelope to an editable SaveProfileData and
 * back. Ids found in the lookup dictionaries become asset references, and ids not found are kept
 * as orphan ids. Modules with unknown ids are kept as raw JSON blocks, so nothing read is dropped
 * on write. The first test closes the loop with the real SaveService: a file it writes is
 * converted, edited, written back and loaded by a fresh service. ToEnvelope refuses profiles with
 * null, duplicate, id-less or contradictory entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorneMex.Cards.Spell.Data;
using TorneMex.Core.Progression.Achievements;
using TorneMex.Core.Progression.Characters;
using TorneMex.Core.Save.Data;
using TorneMex.Core.Save.Modules;
using TorneMex.Game.Milestones.Data;
using TorneMex.Game.Save.Data;
using UnityEngine;
using Xunit;

namespace TorneMex.Tests.Core
{
    public class SaveProfileConverterTests : CoreTest
    {
        private readonly Dictionary<string, SpellCardSO> _cards;
        private readonly Dictionary<string, CharacterSO> _characters;
        private readonly Dictionary<string, AchievementSO> _achievements;
        private readonly Dictionary<string, MilestoneSO> _milestones;

        // Made after the base constructor's reset, which destroys live assets.
        public SaveProfileConverterTests()
        {
            _cards = Lookup<SpellCardSO>("_cardId", "fireball", "bolt");
            _characters = Lookup<CharacterSO>("_characterId", "luchador");
            _achievements = Lookup<AchievementSO>("_achievementId", "first_blood");
            _milestones = Lookup<MilestoneSO>("_milestoneId", "kill_100");
        }

        /// <summary>
        /// Each asset gets its id written into the named private field, and the map is keyed by
        /// that id.
        /// </summary>
        private static Dictionary<string, T> Lookup<T>(string idField, params string[] ids) where T : ScriptableObject =>
            ids.ToDictionary(id => id, id => ScriptableObject.CreateInstance<T>().Set(idField, id));

        private SaveProfileData FromEnvelope(SaveFileEnvelope envelope, string slot = "default")
        {
            var profile = new SaveProfileData();
            // All four lookups are passed on every call, and passing null for one throws, as the
            // last test shows.
            SaveProfileConverter.FromEnvelope(envelope, slot, profile, _cards, _characters, _achievements, _milestones);
            return profile;
        }

        /// <summary>
        /// Deserializes without running the migrator, so the JSON must already use the version 3
        /// shape.
        /// </summary>
        private static SaveFileEnvelope Envelope(string json) => JObject.Parse(json).ToObject<SaveFileEnvelope>();

        [Fact]
        public void ProfileReadsTheServicesSaveFileAndWritesOneTheServiceLoads()
        {
            var saves = new Saves();
            saves.Gold.AddGold(40);
            // The achievements lookup holds only first_blood, so speedrun has no asset and must
            // come back as an orphan id.
            saves.Achievements.Complete("speedrun");
            saves.Unlocks.UnlockCard("fireball");
            saves.Unlocks.UnlockCharacter("luchador");
            // CurrentLevel 5 recorded at run end is read back as HighestLevel 5.
            saves.Stats.RecordRunEnd(new RunStats { TotalKills = 12, CurrentLevel = 5 });
            saves.Milestones.Claim("kill_100");
            saves.Milestones.SetMetaBase("kill_100", 0.25f);
            saves.Service.SaveBlocking(new SaveSlot("p1"));
            string file = Path.Combine(SaveDir, "p1.json");

            var raw = JObject.Parse(File.ReadAllText(file));
            // The converter is given the migrated shape, so the raw file goes through the migrator
            // before it is deserialized.
            SaveMigrator.MigrateEnvelope(raw);
            SaveProfileData profile = FromEnvelope(raw.ToObject<SaveFileEnvelope>(), "p1");

            Assert.Equal(("p1", 40, 12, 5), (profile.SlotId, profile.Gold, profile.RunStats.TotalKills, profile.RunStats.HighestLevel));
            Assert.Equal(new[] { _cards["fireball"] }, profile.UnlockedCards);
            Assert.Equal(new[] { _characters["luchador"] }, profile.UnlockedCharacters);
            Assert.Empty(profile.CompletedAchievements);
            // CompletedAchievements stays empty because no asset matched.
            Assert.Equal(new[] { "speedrun" }, profile.OrphanAchievementIds);
            Assert.Equal(new[] { _milestones["kill_100"] }, profile.ClaimedMilestones);
            Assert.Equal((_milestones["kill_100"], 0.25f), (profile.MetaMilestoneProgress[0].Milestone, profile.MetaMilestoneProgress[0].Value));

            profile.Gold = 55;
            profile.UnlockedCards.Add(_cards["bolt"]);
            profile.UnknownModules.Add(new UnknownSaveModuleBlock { ModuleId = "pets", Version = 2, Json = "{\"cat\":1}" });
            // The edited profile is written straight over the service's file, including an unknown
            // pets module.
            File.WriteAllText(file, JsonConvert.SerializeObject(SaveProfileConverter.ToEnvelope(profile)));
            var loaded = new Saves();
            loaded.Service.LoadBlocking(new SaveSlot("p1"));

            Assert.Equal(55, loaded.Gold.Gold);
            // bolt is listed before fireball even though it was added last, because written
            // unlocks are sorted by id.
            Assert.Equal(new[] { "bolt", "fireball" }, loaded.Unlocks.UnlockedCards);
            // The orphan achievement id is written back, so the service still sees speedrun as
            // completed.
            Assert.True(loaded.Achievements.IsCompleted("speedrun"));
            Assert.Equal(12, loaded.Stats.TotalKills);
            Assert.Equal(0.25f, loaded.Milestones.GetMetaBase("kill_100"));
        }

        [Fact]
        public void OrphanIdsAndUnknownModulesSurviveARoundTripInStableOrder()
        {
            // Unlock ids mix known, unknown and empty ones, and milestones mix known and unknown
            // claimed ids and meta bases. pets and ghost are modules with unknown ids, and the
            // trailing null entry is skipped.
            var envelope = Envelope(@"{ ""version"": 3, ""modules"": [
                { ""id"": ""unlocks"", ""version"": 1, ""data"": { ""UnlockedCards"": [""zap"", ""fireball"", """", ""bolt"", ""axe""] } },
                { ""id"": ""milestones"", ""version"": 1, ""data"": { ""ClaimedIds"": [""old""], ""MetaBases"": { ""kill_100"": 1.5, ""gone"": 2 } } },
                { ""id"": ""pets"", ""version"": 4, ""data"": { ""cat"": [1, 2] } },
                { ""id"": ""ghost"", ""version"": 1 },
                null ] }");
            // Sets ghost's data to a null reference.
            envelope.Modules[3].Data = null;
            SaveProfileData profile = FromEnvelope(envelope);

            // The empty id is dropped, and known cards come out ordered by id rather than file
            // order.
            Assert.Equal(new[] { "bolt", "fireball" }, profile.UnlockedCards.Select(c => c.SaveId));
            // Orphan card ids are sorted as well: axe before zap.
            Assert.Equal(new[] { "axe", "zap" }, profile.OrphanCardIds);
            Assert.Equal(new[] { "old" }, profile.OrphanClaimedMilestoneIds);
            Assert.Equal(("gone", 2f), (profile.OrphanMetaMilestoneProgress[0].MilestoneId, profile.OrphanMetaMilestoneProgress[0].Value));
            // Unknown payloads are kept as compact JSON text, and null data becomes the text null.
            Assert.Equal(new[] { ("pets", 4, "{\"cat\":[1,2]}"), ("ghost", 1, "null") },
                profile.UnknownModules.Select(u => (u.ModuleId, u.Version, u.Json)));

            SaveFileEnvelope back = SaveProfileConverter.ToEnvelope(profile);

            // The five known modules come first in a fixed order, followed by unknown modules in
            // the order they were read.
            Assert.Equal(new[] { "meta_currency", "achievements", "unlocks", "run_stats", "milestones", "pets", "ghost" },
                back.Modules.Select(m => m.ModuleId));
            // Resolved and orphan ids are merged into one sorted list, so unresolved ids survive
            // the round trip.
            Assert.Equal(new[] { "axe", "bolt", "fireball", "zap" }, back.Modules[2].Data["UnlockedCards"].ToObject<string[]>());
            Assert.Equal(new[] { "old" }, back.Modules[4].Data["ClaimedIds"].ToObject<string[]>());
            Assert.Equal(2f, (float)back.Modules[4].Data["MetaBases"]["gone"]);
            Assert.Equal(1.5f, (float)back.Modules[4].Data["MetaBases"]["kill_100"]);
            Assert.Equal((4, 2), ((int)back.Modules[5].Version, (int)back.Modules[5].Data["cat"][1]));
            // The text null goes back out as a JSON null token.
            Assert.Equal(JTokenType.Null, back.Modules[6].Data.Type);

            profile.UnknownModules[0].Json = "";
            // An empty Json string is written as an empty object.
            Assert.Empty((JObject)SaveProfileConverter.ToEnvelope(profile).Modules[5].Data);
        }

        [Fact]
        public void InvalidProfilesAndFilesAreRefused()
        {
            // A slot id that is only whitespace throws ArgumentException.
            Assert.Throws<ArgumentException>(() => FromEnvelope(new SaveFileEnvelope(), " "));
            Assert.Throws<ArgumentNullException>(() => SaveProfileConverter.FromEnvelope(new SaveFileEnvelope(), "s",
                new SaveProfileData(), _cards, _characters, null, _milestones));
            var bad = Assert.Throws<InvalidOperationException>(() =>
                FromEnvelope(Envelope(@"{ ""modules"": [ { ""id"": ""achievements"", ""data"": [1] } ] }")));
            Assert.Contains("achievements", bad.Message);

            // Builds an otherwise empty profile, applies one edit and expects ToEnvelope to throw
            // InvalidOperationException.
            void Refused(Action<SaveProfileData> edit)
            {
                var profile = new SaveProfileData();
                edit(profile);
                Assert.Throws<InvalidOperationException>(() => SaveProfileConverter.ToEnvelope(profile));
            }
            Refused(p => p.UnlockedCards.Add(null));
            // The same card asset listed twice is refused, just like a null entry.
            Refused(p => p.UnlockedCards.AddRange(new[] { _cards["bolt"], _cards["bolt"] }));
            // An achievement asset whose id field was never set cannot be written.
            Refused(p => p.CompletedAchievements.Add(ScriptableObject.CreateInstance<AchievementSO>()));
            // One id held both as a resolved character and as an orphan id is refused.
            Refused(p => { p.UnlockedCharacters.Add(_characters["luchador"]); p.OrphanCharacterIds.Add("luchador"); });
            Refused(p => p.OrphanClaimedMilestoneIds.Add(""));
            // A meta progress entry without a milestone asset is refused.
            Refused(p => p.MetaMilestoneProgress.Add(new MetaMilestoneProgressEntry()));
            Refused(p =>
            {
                p.MetaMilestoneProgress.Add(new MetaMilestoneProgressEntry { Milestone = _milestones["kill_100"] });
                // One milestone id in both the resolved and the orphan progress lists is refused,
                // the same rule as for characters.
                p.OrphanMetaMilestoneProgress.Add(new MetaMilestoneOrphanEntry { MilestoneId = "kill_100" });
            });
            Refused(p => p.UnknownModules.Add(new UnknownSaveModuleBlock { ModuleId = "" }));
            // Unknown blocks must carry an id and JSON that parses, and a null block is refused.
            Refused(p => p.UnknownModules.Add(new UnknownSaveModuleBlock { ModuleId = "pets", Json = "{oops" }));
            Refused(p => p.UnknownModules.Add(null));
        }
    }
}
