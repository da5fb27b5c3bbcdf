/*
 * Helpers for tests that run the example's full Game scene. Load resets FrameRunner and the FMOD
 * log, points Unity's persistent data path at a folder of the test's own, and opens the scene.
 * Unload resets again and deletes that folder. Between them, extension methods read the scene's
 * ECS world: entity queries, live wave enemies, queued damage, played FMOD events by path and live
 * Unity objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMODUnity;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.Example;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.Tests.Game
{
    /// <summary>Loads the example's Game scene in a fresh frame loop and data folder.</summary>
    public static class GameKit
    {
        /// <summary>
        /// Each call gives a fresh folder under the temp path, named by a new GUID, so saves never
        /// carry over from one test to another.
        /// </summary>
        public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "TorneMexTests", Guid.NewGuid().ToString("N"));

        public static GameScene Load(string dataFolder = null)
        {
            FrameRunner.Reset();
            RuntimeManager.ResetLog();
            // Set before the scene loads, so the save service reads and writes in this folder.
            Application.SetPersistentDataPath(dataFolder ?? NewDataFolder());
            return GameScene.Load();
        }

        /// <summary>Tears the scene down and gives the data folder setting back, for the next test.</summary>
        public static void Unload()
        {
            FrameRunner.Reset();
            string data = Application.persistentDataPath;
            Application.SetPersistentDataPath(null);
            // Only paths carrying the TorneMexTests marker are deleted, so a folder set some other
            // way is left alone.
            try { if (data.Contains("TorneMexTests")) Directory.Delete(data, recursive: true); }
            catch (IOException) { } // an autosave still finishing off the main thread
        }

        public static EntityManager Em(this GameScene s) => s.World.EntityManager;

        public static Entity[] All<T>(this GameScene s) where T : struct
        {
            // The query and native array are disposed on return, so the entities are copied into a
            // managed array first.
            using var q = s.Em().CreateEntityQuery(ComponentType.ReadOnly<T>());
            using var found = q.ToEntityArray(Allocator.Temp);
            var all = new Entity[found.Length];
            for (int i = 0; i < all.Length; i++) all[i] = found[i];
            return all;
        }

        /// <summary>Live wave enemies (not the warm-up copies).</summary>
        public static Entity[] Enemies(this GameScene s) => s.All<EnemyTag>().Where(e => !s.Em().HasComponent<WarmupEnemyTag>(e)).ToArray();

        public static void Damage(this GameScene s, Entity e, float amount) =>
            s.Em().GetBuffer<PendingDamage>(e).Add(new PendingDamage { Amount = amount });

        public static List<PlayedEvent> Played(string path) => RuntimeManager.Played.Where(p => p.Path == path).ToList();

        public static T[] Live<T>() where T : UnityEngine.Object =>
            UnityEngine.Object.FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
    }
}
