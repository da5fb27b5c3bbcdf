/*
 * Shared scaffolding for the core tests. CoreTest gives each test its own persistent data folder
 * and a fresh frame loop, and undoes both on dispose. Its Wait helper pumps frames until a UniTask
 * finishes. Saves wires one SaveService to one bus and the five modules, so tests can change and
 * read module state directly around a save or load.
 */
using System;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using TorneMex.Core.Events;
using TorneMex.Core.Save.Modules;
using TorneMex.Core.Save.Services;
using UnityEngine;

namespace TorneMex.Tests.Core
{
    /// <summary>Fresh frame loop and a temp data folder (saves, PlayerPrefs) per test; restored after.</summary>
    public abstract class CoreTest : IDisposable
    {
        protected readonly string DataDir = Game.GameKit.NewDataFolder();

        protected CoreTest()
        {
            Application.SetPersistentDataPath(DataDir);
            FrameRunner.Reset();
        }

        protected string SaveDir => Path.Combine(DataDir, "saves");

        public virtual void Dispose()
        {
            FrameRunner.Reset();
            Application.SetPersistentDataPath(null);
            // Cleanup is best effort: if the folder cannot be deleted, it is left behind instead
            // of failing the test.
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        /// <summary>Steps frames until the task ends, then rethrows its failure.</summary>
        protected static void Wait(UniTask task)
        {
            var awaiter = task.GetAwaiter();
            // Each pass runs one frame and sleeps 1 ms so work finishing on other threads can
            // complete. After 2000 passes it gives up with a TimeoutException.
            for (int i = 0; !awaiter.IsCompleted; i++)
            {
                if (i > 2000) throw new TimeoutException();
                FrameRunner.Step();
                Thread.Sleep(1);
            }
            // GetResult surfaces the task's exception to the calling test.
            awaiter.GetResult();
        }
    }

    /// <summary>The save service with the five modules, built as AddSaveSystem registers them.</summary>
    internal sealed class Saves
    {
        public readonly SignalBus Bus = new();
        public readonly MetaCurrencyModule Gold = new();
        public readonly AchievementsModule Achievements = new();
        public readonly UnlocksModule Unlocks = new();
        public readonly RunStatsModule Stats = new();
        public readonly MilestoneProgressModule Milestones = new();
        public readonly SaveService Service;

        public Saves()
        {
            // The service receives the same module instances the fields expose, so a test sees
            // every load and save through those fields.
            Service = new SaveService(new ISaveModule[] { Gold, Achievements, Unlocks, Stats, Milestones }, Bus,
                new PersistentDataPathProvider());
        }
    }
}
