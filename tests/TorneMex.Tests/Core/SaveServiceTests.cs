/*
 * Tests the save system from the outside. A LifetimeScope wires a SignalBus and the save system
 * the way the game does, and the Saves fixture gives each test its own modules, service and bus
 * over the shared SaveDir. Fill sets one known value in each of the five modules and AssertFilled
 * checks them all, so a trip through a file shows that every module's data survived. The tests
 * cover saves on pause, quit and autosave, async and blocking saves and loads, recovery from the
 * backup, unusual file contents, slot files, the remembered active slot, input validation, the
 * atomic file writer and the rules each module keeps on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using TorneMex.Core.Events;
using TorneMex.Core.Save;
using TorneMex.Core.Save.Data;
using TorneMex.Core.Save.Events;
using TorneMex.Core.Save.Modules;
using TorneMex.Core.Save.Services;
using UnityEngine;
using VContainer;
using VContainer.Unity;
using Xunit;

namespace TorneMex.Tests.Core
{
    public class SaveServiceTests : CoreTest
    {
        /// <summary>
        /// Container for the lifecycle test: a singleton SignalBus plus the save system, where the
        /// 1f matches the one-second autosave that test counts.
        /// </summary>
        private sealed class SaveScope : LifetimeScope
        {
            protected override void Configure(IContainerBuilder builder)
            {
                builder.Register<SignalBus>(Lifetime.Singleton);
                builder.AddSaveSystem(1f);
            }
        }

        /// <summary>
        /// Sets one value in every module. The stats calls give one run started and one completed
        /// run with 12 kills, 300 XP and level 5, which AssertFilled reads back as (1, 1, 0, 12,
        /// 300, 5).
        /// </summary>
        private static void Fill(Saves s)
        {
            s.Gold.AddGold(40);
            s.Achievements.Complete("first_blood");
            s.Unlocks.UnlockCard("fireball");
            s.Unlocks.UnlockCharacter("luchador");
            s.Stats.IncrementRunsStarted();
            s.Stats.RecordRunEnd(new RunStats { TotalKills = 12, TotalXp = 300, CurrentLevel = 5, Completed = true });
            s.Milestones.Claim("kill_100");
            s.Milestones.SetMetaBase("kill_100", 0.25f);
        }

        /// <summary>
        /// Passes only if a load restored all of Fill's values. The exact gold check also fails if
        /// a load left behind gold that was added later and never saved.
        /// </summary>
        private static void AssertFilled(Saves s)
        {
            Assert.Equal(40, s.Gold.Gold);
            Assert.True(s.Achievements.IsCompleted("first_blood"));
            Assert.True(s.Unlocks.IsCardUnlocked("fireball"));
            Assert.True(s.Unlocks.IsCharacterUnlocked("luchador"));
            Assert.Equal((1, 1, 0, 12, 300, 5), (s.Stats.TotalRunsStarted, s.Stats.TotalRunsCompleted,
                s.Stats.TotalRunsFailed, s.Stats.TotalKills, s.Stats.TotalXpCollected, s.Stats.HighestLevel));
            Assert.True(s.Milestones.IsClaimed("kill_100"));
            Assert.Equal(0.25f, s.Milestones.GetMetaBase("kill_100"));
        }

        /// <summary>
        /// The default slot's id is "default", so its file is SaveDir/default.json. Backup and temp
        /// files add ".bak" and ".tmp" to this path.
        /// </summary>
        private string MainFile(string slot = "default") => Path.Combine(SaveDir, slot + ".json");

        [Fact]
        public void SaveSystemLoadsOnStartAndSavesOnPauseQuitAndAutosave()
        {
            var scope = new GameObject("scope").AddComponent<SaveScope>();
            var gold = scope.Container.Resolve<MetaCurrencyModule>();
            var service = scope.Container.Resolve<ISaveService>();
            var bus = scope.Container.Resolve<SignalBus>();
            // The module resolved on its own must be the same instance the service saves, and it
            // must be one of the five registered modules.
            Assert.Contains(gold, scope.Container.Resolve<IReadOnlyList<ISaveModule>>());
            Assert.Equal(5, scope.Container.Resolve<IReadOnlyList<ISaveModule>>().Count);
            int saves = 0;
            bus.Subscribe<SaveCompletedSignal>(_ => saves++);

            gold.AddGold(9);
            // Resuming (pause false) must not save, so no file exists yet.
            FrameRunner.SendApplicationPause(false);
            Assert.False(service.Exists(SaveSlot.Default));
            // Pausing saves at once. The first module entry in the file is the currency module,
            // holding the 9 gold.
            FrameRunner.SendApplicationPause(true);
            Assert.Equal(9, (int)JObject.Parse(File.ReadAllText(MainFile()))["modules"][0]["data"]["Gold"]);
            // Quitting saves again, which makes two SaveCompletedSignals.
            FrameRunner.SendApplicationQuit();
            Assert.Equal(2, saves);

            // Autosave every second of unscaled time, also while the game is paused.
            Time.timeScale = 0f;
            // Three frames of 0.4 s add up to 1.2 s of unscaled time, which is past the one-second
            // interval.
            FrameRunner.Run(3, 0.4f);
            // Keeps stepping frames, with a short sleep, until the third save signal arrives. The
            // cap of 5000 tries makes a missing autosave fail the assert instead of hanging.
            for (int i = 0; i < 5000 && saves < 3; i++) { FrameRunner.Step(0f); Thread.Sleep(1); }
            Assert.Equal(3, saves);

            // A new scope starts from the saved file.
            UnityEngine.Object.DestroyImmediate(scope.gameObject);
            // The new scope loads on start, so its currency module comes back with the 9 gold that
            // the quit save wrote.
            var next = new GameObject("scope2").AddComponent<SaveScope>();
            Assert.Equal(9, next.Container.Resolve<MetaCurrencyModule>().Gold);
        }

        [Fact]
        public void SaveAndLoadRoundTripAllModulesAsyncAndBlocking()
        {
            var first = new Saves();
            Fill(first);
            var slot = new SaveSlot("hero");
            var signals = new List<object>();
            // The same list collects the save signal first and the load signal second, so the load
            // signal is read from index 1.
            first.Bus.Subscribe<SaveCompletedSignal>(signals.Add);

            Wait(first.Service.SaveAsync(slot));
            Assert.Equal(slot, ((SaveCompletedSignal)Assert.Single(signals)).Slot);

            var second = new Saves();
            second.Bus.Subscribe<LoadCompletedSignal>(signals.Add);
            Wait(second.Service.LoadAsync(slot));
            AssertFilled(second);
            // The main file was readable, so the load reports no recovery from the backup.
            Assert.False(((LoadCompletedSignal)signals[1]).RecoveredFromBackup);

            second.Gold.AddGold(2);
            second.Service.SaveBlocking(slot);
            var third = new Saves();
            third.Service.LoadBlocking(slot);
            // The 40 gold from Fill plus the 2 saved by the blocking path load as 42.
            Assert.Equal(42, third.Gold.Gold);
            Assert.True(third.Unlocks.IsCardUnlocked("fireball"));
        }

        /// <summary>
        /// The first save writes 40 gold. The second save, at 100 gold, moves that first file to
        /// the backup. With the main file corrupted, loads fall back to the backup, so gold returns
        /// to 40 and each load reports the recovery.
        /// </summary>
        [Fact]
        public void CorruptMainFileIsRecoveredFromBackupElseLoadFails()
        {
            var saves = new Saves();
            Fill(saves);
            saves.Service.SaveBlocking(SaveSlot.Default);
            saves.Gold.AddGold(60);
            saves.Service.SaveBlocking(SaveSlot.Default);
            File.WriteAllText(MainFile(), "{ broken");
            var recovered = new List<bool>();
            var loader = new Saves();
            loader.Bus.Subscribe<LoadCompletedSignal>(s => recovered.Add(s.RecoveredFromBackup));

            loader.Service.LoadBlocking(SaveSlot.Default);
            Assert.Equal(40, loader.Gold.Gold);
            // This extra gold is lost, because the async load again replaces the state from the
            // backup.
            loader.Gold.AddGold(1);
            Wait(loader.Service.LoadAsync(SaveSlot.Default));
            AssertFilled(loader);
            Assert.Equal(new[] { true, true }, recovered);

            // A JSON array is not a valid save document. With both files unreadable, each load
            // path throws a SaveServiceException that names its operation and slot.
            File.WriteAllText(MainFile() + ".bak", "[]");
            var blocking = Assert.Throws<SaveServiceException>(() => loader.Service.LoadBlocking(SaveSlot.Default));
            Assert.Equal("LoadBlocking", blocking.Operation);
            var async = Assert.Throws<SaveServiceException>(() => Wait(loader.Service.LoadAsync(SaveSlot.Default)));
            Assert.Equal(SaveSlot.Default, async.Slot);
            // Failed loads fire no LoadCompletedSignal, so the count stays at the two recoveries.
            Assert.Equal(2, recovered.Count);
        }

        /// <summary>
        /// A slot with no file loads as a reset: every module returns to its defaults, so Fill's 40
        /// gold becomes 0.
        /// </summary>
        [Fact]
        public void MissingFileResetsToDefaultsAndFileEntriesAreMatchedById()
        {
            var saves = new Saves();
            Fill(saves);
            saves.Service.LoadBlocking(new SaveSlot("fresh"));
            Assert.Equal(0, saves.Gold.Gold);
            Assert.Empty(saves.Unlocks.UnlockedCards);

            // Unknown modules are skipped, absent ones reset, null data gives defaults, old versions load.
            Fill(saves);
            Directory.CreateDirectory(SaveDir);
            // The last entry has an empty id and a plain number as its data, and it does not stop
            // the load.
            File.WriteAllText(MainFile("mixed"), @"{ ""version"": 3, ""modules"": [
                { ""id"": ""meta_currency"", ""version"": 0, ""data"": { ""Gold"": 7 } },
                { ""id"": ""pets"", ""version"": 1, ""data"": { ""cat"": 1 } },
                { ""id"": ""unlocks"", ""version"": 1, ""data"": null },
                { ""id"": """", ""data"": 5 } ] }");
            saves.Service.LoadBlocking(new SaveSlot("mixed"));

            Assert.Equal(7, saves.Gold.Gold);
            // Unlocks had null data, and achievements, stats and milestones have no entry at all.
            // Each of them is back at its defaults even though Fill ran again.
            Assert.Empty(saves.Unlocks.UnlockedCharacters);
            Assert.Empty(saves.Achievements.CompletedIds);
            Assert.Equal(0, saves.Stats.TotalKills);
            Assert.False(saves.Milestones.IsClaimed("kill_100"));
            // The unknown "pets" entry is skipped with a log message instead of an exception.
            Assert.Contains(Debug.Logs, l => l.message.Contains("Unknown module 'pets'"));
        }

        [Fact]
        public void DeleteListAndExistsFollowTheSlotFiles()
        {
            var saves = new Saves();
            // Before anything is saved, ListSlots returns an empty list.
            Assert.Empty(saves.Service.ListSlots());
            var slot = new SaveSlot("b");
            saves.Service.SaveBlocking(new SaveSlot("a"));
            saves.Service.SaveBlocking(slot);
            // The second save of "b" moves the first one into "b.json.bak", which gives Delete a
            // backup to remove.
            saves.Service.SaveBlocking(slot);
            // None of these three files counts as a slot: a temp file, a file whose name fails
            // slot id validation, and a non-JSON file.
            File.WriteAllText(MainFile("b") + ".tmp", "");
            File.WriteAllText(Path.Combine(SaveDir, "x..y.json"), "{}");
            File.WriteAllText(Path.Combine(SaveDir, "notes.txt"), "");

            Assert.Equal(new[] { "a", "b" }, saves.Service.ListSlots().Select(s => s.Id).OrderBy(s => s));
            Assert.True(saves.Service.Exists(slot));

            var deleted = new List<SaveSlot>();
            saves.Bus.Subscribe<SaveDeletedSignal>(s => deleted.Add(s.Slot));
            // Delete removes the slot's main, backup and temp files and fires one
            // SaveDeletedSignal. Slot "a" is left as it was.
            saves.Service.Delete(slot);

            Assert.False(saves.Service.Exists(slot));
            Assert.False(File.Exists(MainFile("b") + ".bak"));
            Assert.False(File.Exists(MainFile("b") + ".tmp"));
            Assert.Equal(new[] { slot }, deleted);
            Assert.Equal("a", Assert.Single(saves.Service.ListSlots()).Id);
        }

        [Fact]
        public void ActiveSlotIsRememberedAcrossRestartsAndSignalledOnChange()
        {
            var saves = new Saves();
            // With nothing stored, ActiveSlot is SaveSlot.Default.
            Assert.Equal(SaveSlot.Default, saves.Service.ActiveSlot);
            var changes = new List<SaveSlot>();
            saves.Bus.Subscribe<ActiveSaveSlotChangedSignal>(s => changes.Add(s.Slot));

            saves.Service.SetActiveSlot(new SaveSlot("p2"));
            // Setting the slot it already holds fires no second change signal.
            saves.Service.SetActiveSlot(new SaveSlot("p2"));
            Assert.Equal(new[] { new SaveSlot("p2") }, changes);

            FrameRunner.Reset(); // drops unsaved prefs, as a restart would
            // "p2" survives the reset, so SetActiveSlot must have written and saved the
            // preference.
            Assert.Equal("p2", new Saves().Service.ActiveSlot.Id);

            // A stored id that fails slot validation is ignored, and the default slot is used
            // instead.
            PlayerPrefs.SetString("save.active_slot", "../evil");
            Assert.Equal(SaveSlot.Default, new Saves().Service.ActiveSlot);
        }

        [Fact]
        public void SlotIdsAndModuleSetsAreValidated()
        {
            // Null, blank, path separators and any ".." are rejected. Ids compare
            // case-sensitively, and default(SaveSlot) prints as an empty string.
            foreach (string bad in new[] { null, " ", "a/b", "..", "x..y" })
                Assert.Throws<ArgumentException>(() => new SaveSlot(bad));
            Assert.NotEqual(new SaveSlot("Hero"), new SaveSlot("hero"));
            Assert.Equal("", default(SaveSlot).ToString());

            var bus = new SignalBus();
            var dir = new PersistentDataPathProvider();
            // Two modules of the same type cannot be registered together. A null directory
            // provider and a null bootstrapper argument are rejected up front.
            Assert.Throws<InvalidOperationException>(() =>
                new SaveService(new ISaveModule[] { new UnlocksModule(), new UnlocksModule() }, bus, dir));
            Assert.Throws<ArgumentNullException>(() => new SaveService(new ISaveModule[0], bus, null));
            Assert.Throws<ArgumentNullException>(() => new SaveBootstrapper(null));

            // default(SaveSlot) writes the default slot's file.
            new SaveService(new ISaveModule[] { new MetaCurrencyModule() }, bus, dir).SaveBlocking(default);
            Assert.True(File.Exists(MainFile()));
        }

        [Fact]
        public void AtomicWriteKeepsThePreviousFileAsBackup()
        {
            string path = Path.Combine(DataDir, "deep", "dir", "s.json");
            // TryReadSync returns null for a missing file, and the first write creates the missing
            // nested folders.
            Assert.Null(SaveFileIO.TryReadSync(path));

            SaveFileIO.WriteAtomicSync(path, "one");
            // With no earlier file, the first write leaves no backup.
            Assert.False(File.Exists(SaveFileIO.BackupPath(path)));
            Wait(SaveFileIO.WriteAtomicAsync(path, "two"));
            SaveFileIO.WriteAtomicSync(path, "three");

            // Each later write, sync or async, moves the current file to ".bak" before putting the
            // new one in place. After "one", "two" and "three" the backup holds "two", and no temp
            // file is left behind.
            Assert.Equal("three", SaveFileIO.TryReadSync(path));
            Assert.Equal("two", File.ReadAllText(path + ".bak"));
            Assert.False(File.Exists(path + ".tmp"));
            string read = null;
            Wait(Read(path, r => read = r));
            Assert.Equal("three", read);

            // A cancelled write leaves the main file and its backup untouched.
            Assert.ThrowsAny<OperationCanceledException>(() =>
                Wait(SaveFileIO.WriteAtomicAsync(path, "four", new CancellationToken(true))));
            Assert.Equal(("three", "two"), (File.ReadAllText(path), File.ReadAllText(path + ".bak")));
        }

        /// <summary>
        /// Wraps TryReadAsync in a UniTask that Wait can run, and hands the text it read to the
        /// callback.
        /// </summary>
        private static async Cysharp.Threading.Tasks.UniTask Read(string path, Action<string> done) =>
            done(await SaveFileIO.TryReadAsync(path));

        [Fact]
        public void ModuleRules()
        {
            var s = new Saves();
            // Negative amounts throw. A spend larger than the balance returns false and changes
            // nothing, so 5 gold refuses 6 and then spends 5 down to 0.
            Assert.Throws<ArgumentOutOfRangeException>(() => s.Gold.AddGold(-1));
            Assert.Throws<ArgumentOutOfRangeException>(() => s.Gold.TrySpendGold(-1));
            s.Gold.AddGold(5);
            Assert.False(s.Gold.TrySpendGold(6));
            Assert.True(s.Gold.TrySpendGold(5));
            Assert.Equal(0, s.Gold.Gold);

            // Complete, UnlockCard and Claim return true only the first time for an id. Null or
            // empty ids throw, and cards and characters are tracked separately.
            Assert.True(s.Achievements.Complete("a"));
            Assert.False(s.Achievements.Complete("a"));
            Assert.Throws<ArgumentException>(() => s.Achievements.IsCompleted(""));
            Assert.True(s.Unlocks.UnlockCard("c"));
            Assert.False(s.Unlocks.UnlockCard("c"));
            Assert.False(s.Unlocks.IsCharacterUnlocked("c"));
            Assert.Throws<ArgumentException>(() => s.Unlocks.UnlockCharacter(null));
            Assert.True(s.Milestones.Claim("m"));
            Assert.False(s.Milestones.Claim("m"));
            // A meta base that was never set reads as 0.
            Assert.Equal(0f, s.Milestones.GetMetaBase("m"));
            Assert.Throws<ArgumentException>(() => s.Milestones.SetMetaBase("", 1f));

            // A run without Completed counts as failed. Kills add up to 3 + 4 = 7, and the highest
            // level stays at 8 from the first run even though the second ended at 2.
            s.Stats.RecordRunEnd(new RunStats { CurrentLevel = 8, TotalKills = 3 });
            s.Stats.RecordRunEnd(new RunStats { CurrentLevel = 2, TotalKills = 4, Completed = true });
            Assert.Equal((1, 1, 7, 8), (s.Stats.TotalRunsCompleted, s.Stats.TotalRunsFailed, s.Stats.TotalKills, s.Stats.HighestLevel));

            // A module's blob round-trips through its JSON, and JSON null gives defaults.
            var copy = new AchievementsModule();
            copy.Deserialize(s.Achievements.Serialize(), 1);
            Assert.Equal(new[] { "a" }, copy.CompletedIds);
            copy.Deserialize(null, 1);
            Assert.Empty(copy.CompletedIds);
        }
    }
}
