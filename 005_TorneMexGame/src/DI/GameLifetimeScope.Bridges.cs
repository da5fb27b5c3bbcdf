/*
 * Registers the bridge components that connect gameplay systems. Enemy events, enemy spawning,
 * spawn requests and XP collection use components that must already exist in the scene hierarchy.
 * Player health, player position, spell hit and damage-number bridges are components that the
 * container places on GameObjects it creates itself. The damage-number bridge needs a config
 * asset, and this method throws during registration if that asset is missing.
 */
using System;
using TorneMex.Cards.Spell.Logic;
using TorneMex.Core.Interfaces;
using TorneMex.Game.Bridges.Damage;
using TorneMex.Game.Bridges.Enemy;
using TorneMex.Game.Bridges.Player;
using TorneMex.Game.Bridges.Spell;
using TorneMex.Game.Bridges.Xp;
using TorneMex.Game.Damage;
using TorneMex.Game.Spawning;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    internal static class GameLifetimeScopeBridges
    {
        public static void RegisterBridges(this IContainerBuilder builder, GameLifetimeScope scope)
        {
            // Also exposed as IDisposable, so it can be resolved under that interface as well as
            // by its own type.
            builder.RegisterComponentInHierarchy<EnemyEventBroadcastBridge>()
                .AsSelf()
                .As<IDisposable>();
            builder.RegisterComponentInHierarchy<EnemySpawnBridge>()
                .As<IEnemySpawner>();

            builder.RegisterComponentInHierarchy<SpawnRequestBridge>();

            builder.RegisterComponentInHierarchy<XpCollectionBridge>();

            // No scene setup is needed here; the container creates a new GameObject and adds this
            // component, exposed only as IPlayerHealth.
            builder.RegisterComponentOnNewGameObject<PlayerHealthObserver>(Lifetime.Singleton)
                .As<IPlayerHealth>();

            builder.RegisterComponentOnNewGameObject<PlayerPositionBridge>(Lifetime.Singleton)
                .As<IPlayerPositionProvider>();

            // AsImplementedInterfaces plus AsSelf lets this singleton be injected both by its
            // interfaces and by concrete type.
            builder.RegisterComponentOnNewGameObject<SpellChainBounceBridge>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();

            builder.RegisterComponentOnNewGameObject<SpellPersistentAoeEndBridge>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();

            builder.RegisterComponentOnNewGameObject<SpellProjectileHitBridge>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();

            // Fails fast while the container is being configured, before anything tries to resolve
            // DamageNumberBridge.
            if (scope.DamageNumberConfig == null)
                throw new System.InvalidOperationException(
                    $"{nameof(GameLifetimeScope)}: {nameof(GameLifetimeScope.DamageNumberConfig)} is required. Assign a {nameof(DamageNumberConfigSO)} in the Inspector.");
            builder.RegisterInstance(scope.DamageNumberConfig);
            builder.RegisterComponentOnNewGameObject<DamageNumberBridge>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
        }
    }
}
