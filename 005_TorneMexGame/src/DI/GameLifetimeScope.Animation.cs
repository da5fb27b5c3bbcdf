/*
 * Registers what the animation systems consume: the player stats and status tint assets as
 * instances, the enemy definitions list, one companion pool that runs as an entry point and also
 * serves as the companion factory, a bridge component found in the scene, and a companion
 * installer entry point.
 */
using TorneMex.Game.Animation;
using TorneMex.Game.Data;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    internal static class GameLifetimeScopeAnimation
    {
        public static void RegisterAnimation(this IContainerBuilder builder, GameLifetimeScope scope)
        {
            builder.RegisterInstance(scope.PlayerStats);
            builder.RegisterInstance(scope.StatusTintConfig);

            // The list is bound only as IReadOnlyList of EnemyDefinitionSO, so consumers must
            // request that interface, not List.
            builder.RegisterInstance(scope.EnemyDefinitions)
                .As<System.Collections.Generic.IReadOnlyList<Enemies.Data.EnemyDefinitionSO>>();

            builder.RegisterEntryPoint<AnimationCompanionPool>(Lifetime.Singleton)
                .As<IAnimationCompanionFactory>()
                .AsSelf();

            builder.RegisterComponentInHierarchy<AnimationBridge>();

            builder.RegisterEntryPoint<PlayerCompanionInstaller>(Lifetime.Singleton);
        }
    }
}
