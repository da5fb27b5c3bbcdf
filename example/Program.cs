// The example: loads the Game scene (GameScene), runs its frames as Unity's player loop would, plays each spell card
// the way the card HUD does, holds slow-mo once through the input, quits, and prints what the game did.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMODUnity;
using GameAnalyticsSDK;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Events;
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Spell.Events;
using TorneMex.Cards.Spell.Logic;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Projectile;
using TMPro;
using TorneMex.Core.Interfaces;
using TorneMex.Example;
using TorneMex.Game.Damage;
using TorneMex.Game.Enemies.Events;
using TorneMex.Game.Run.Services;
using TorneMex.Game.SlowMo.Events;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

// Set before the scene loads so anything it writes goes under this folder; the last loop lists the
// JSON files in its saves subfolder.
Application.SetPersistentDataPath(Path.Combine(AppContext.BaseDirectory, "data"));
Console.WriteLine($"Data folder: {Application.persistentDataPath}");
var scene = GameScene.Load();
var bus = scene.Bus;
var em = scene.World.EntityManager;

// Card names from both poker and spell draw signals, in the order they fire; deaths counts
// EnemyDiedSignal broadcasts, and each cast later reports the change in it.
var drawn = new List<string>();
int deaths = 0;
bus.Subscribe<PokerCardDrawnSignal>(s => drawn.Add(s.Card.name));
bus.Subscribe<SpellCardDrawnSignal>(s => drawn.Add(s.SpellCard.name));
bus.Subscribe<EnemyDiedSignal>(s => deaths++);
// Each handler prints Time.timeScale as it stands when its signal fires.
bus.Subscribe<SlowMoActivatedSignal>(_ => Console.WriteLine($"  slow-mo on: Time.timeScale = {Time.timeScale}"));
bus.Subscribe<SlowMoDeactivatedSignal>(_ => Console.WriteLine($"  slow-mo off: Time.timeScale = {Time.timeScale}"));

// Enemies (not the warm-up copies) and their health, as seen each frame.
var enemyQuery = em.CreateEntityQuery(ComponentType.ReadOnly<EnemyTag>(), ComponentType.ReadOnly<HealthData>());
// Walks the query's entities and keeps those without WarmupEnemyTag; the temporary array is
// disposed when the method returns.
List<Entity> Enemies()
{
    using var all = enemyQuery.ToEntityArray(Allocator.Temp);
    var list = new List<Entity>();
    for (int i = 0; i < all.Length; i++) if (!em.HasComponent<WarmupEnemyTag>(all[i])) list.Add(all[i]);
    return list;
}
// Health lost counts as damage; an enemy gone from the world died with the health it had left.
var seen = new Dictionary<Entity, float>();
// Text of every damage number seen, in order; shownBefore holds the previous frame's set, so each
// label is added once.
var labels = new List<string>();
var shownBefore = new HashSet<DamageNumber>();
// Running total of enemy health lost; spawned counts enemies on the frame they are first seen.
float damage = 0f;
int spawned = 0;

// The shooter this commit doesn't hold: the scene's enemy projectile, fired from 6 m away straight at the player.
var shot = em.CreateEntityQuery(ComponentType.ReadOnly<EnemyProjectileTag>()).GetSingletonEntity();
// At 4 m/s the projectile covers the 6 m in 1.5 s, inside its 3 s lifetime.
em.SetComponentData(shot, LocalTransform.FromPosition(new float3(0f, 0f, 6f)));
em.SetComponentData(shot, new ProjectileMovementData { Direction = new float3(0f, 0f, -1f), Speed = 4f });
em.SetComponentData(shot, new ProjectileLifetimeData { Remaining = 3f });
em.SetComponentData(shot, new ProjectileDamageData { Amount = 10f });
// Holds the previous frame's health, so the hit message can show before and after.
float playerHealth = em.GetComponentData<HealthData>(scene.Player).Current;
void Frames(int count)
{
    for (int i = 0; i < count; i++)
    {
        FrameRunner.Step();
        float health = em.GetComponentData<HealthData>(scene.Player).Current;
        // Once the projectile's entity no longer exists, it is reported as a hit; setting shot to
        // Entity.Null keeps that to one report.
        if (shot != Entity.Null && !em.Exists(shot))
        {
            Console.WriteLine($"  t={Time.time:0.00}s the enemy projectile reached the player: health {playerHealth:0.#} -> {health:0.#}");
            shot = Entity.Null;
        }
        playerHealth = health;
        var alive = Enemies();
        // An enemy tracked last frame but gone now adds the health it was last seen with, e.g. one
        // last seen at 12 adds 12; ToList copies the keys so the dictionary can be changed in the
        // loop.
        foreach (var e in seen.Keys.Except(alive).ToList()) { damage += seen[e]; seen.Remove(e); }
        foreach (var e in alive)
        {
            var hp = em.GetComponentData<HealthData>(e);
            // The first sighting counts as a spawn; after that, the drop since the last frame adds
            // to damage, e.g. 30 then 22 adds 8.
            if (!seen.TryGetValue(e, out float before))
            {
                spawned++;
                Console.WriteLine($"  t={Time.time:0.00}s spawned {GameScene.EnemyId} at {(Vector3)em.GetComponentData<LocalTransform>(e).Position}, health {hp.Max:0.#} (baked {scene.Grunt.Stats.MaxHealth})");
            }
            else damage += before - hp.Current;
            seen[e] = hp.Current;
        }
        // Floating damage numbers that appeared this frame.
        var shown = UnityEngine.Object.FindObjectsByType<DamageNumber>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).ToHashSet();
        labels.AddRange(shown.Except(shownBefore).Select(d => d.GetComponent<TextMeshPro>().text));
        shownBefore = shown;
    }
}
// Subscribed before any frame runs, so a death in the first frames is printed too.
scene.Resolve<IPlayerHealth>().OnDied += () => Console.WriteLine($"  t={Time.time:0.00}s the player died");

Console.WriteLine("Running 3 s of frames:");
Frames(180);
Console.WriteLine($"Cards drawn: {string.Join(", ", drawn)}");

// The card HUD: plays each spell in hand with the two first poker cards, aimed at the enemy nearest the player.
var spellHand = scene.Resolve<SpellHand>();
var pokerHand = scene.Resolve<PokerHand>();
// ToArray takes a snapshot because spellHand.Remove changes Cards inside the loop.
foreach (var spell in spellHand.Cards.ToArray())
{
    // With no enemy alive, 60 more frames run once; if there is still none, FirstOrDefault aims at
    // float3 zero.
    if (Enemies().Count == 0) Frames(60);
    // Ordered by squared distance from the world origin.
    float3 aim = Enemies().Select(e => em.GetComponentData<LocalTransform>(e).Position).OrderBy(p => math.lengthsq(p)).FirstOrDefault();
    // At most two cards; fewer if the poker hand holds fewer.
    PokerCardSO[] poker = pokerHand.Cards.Take(2).ToArray();
    // Snapshots taken so each cast reports only its own changes.
    int deathsBefore = deaths, labelsBefore = labels.Count;
    float damageBefore = damage;
    Console.WriteLine($"Cast {spell.name} with {string.Join(" ", poker.Select(c => c.name))} at {(Vector3)aim}:");
    // The card leaves the hand before the played and then discarded signals fire; 120 frames then
    // let the cast play out.
    spellHand.Remove(spell);
    bus.Fire(new SpellCardPlayedSignal(spell, poker, aim));
    bus.Fire(new SpellCardDiscardedSignal(spell));
    Frames(120);
    Console.WriteLine($"  health taken {damage - damageBefore:0.#}, damage numbers shown [{string.Join(" ", labels.Skip(labelsBefore))}], enemies killed {deaths - deathsBefore}");
}

Console.WriteLine("Holding slow-mo for 1 s (real time):");
var keys = new InputSystem_Actions();
// The held key covers 60 frames; if slow-mo set the scale to 0.5, Time.time would advance about
// 0.5 s instead of 1.
keys.Player.SlowMo.Press();
float slowStart = Time.time;
Frames(60);
keys.Player.SlowMo.Release();
Console.WriteLine($"  game time advanced {Time.time - slowStart:0.00}s during 1 s held");
// Frames after the release, so the slow-mo off signal can print.
Frames(60);

// Quit is sent before the summary, so whatever the game records on quit is in the logs read below.
FrameRunner.SendApplicationQuit();
Console.WriteLine($"Enemies spawned: {spawned}, alive now {Enemies().Count}");
Console.WriteLine($"Health taken from enemies: {damage:0.#}, damage numbers shown: {labels.Count}; deaths broadcast (EnemyDiedSignal): {deaths}");
Console.WriteLine($"XP collected (RunXPService): {scene.Resolve<RunXPService>().TotalXp}");
Console.WriteLine("Sounds played (FMOD):");
// The key combines one-shot or loop, the path and the stop state, so identical sounds are counted
// together, e.g. three one-shots of one path print x3.
foreach (var g in RuntimeManager.Played.GroupBy(p => $"{(p.OneShot ? "one-shot" : "loop")} {p.Path}{(p.OneShot ? "" : p.Stopped ? $", stopped ({p.StopMode})" : ", playing")}"))
    Console.WriteLine($"  {g.Key} x{g.Count()}");
Console.WriteLine("Telemetry recorded (GameAnalytics):");
foreach (var g in GameAnalytics.Recorded.GroupBy(e => e.ToString()))
    Console.WriteLine($"  {g.Key} x{g.Count()}");
// The saves folder must exist; Directory.GetFiles throws DirectoryNotFoundException otherwise.
foreach (var file in Directory.GetFiles(Path.Combine(Application.persistentDataPath, "saves"), "*.json"))
    Console.WriteLine($"Save file: {file}\n{File.ReadAllText(file)}");
