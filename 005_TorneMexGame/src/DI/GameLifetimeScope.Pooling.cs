/*
 * Registers a singleton PrefabPool under IPrefabPool and its own type, and takes CardVfxPool from
 * the scene.
 */
using TorneMex.Cards.Spell.Visuals;
using TorneMex.Core.Pooling;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    internal static class GameLifetimeScopePooling
    {
        public static void RegisterPooling(this IContainerBuilder builder, GameLifetimeScope scope)
        {
            // The pool config is optional: when unassigned it is simply not registered, unlike the
            // unconditional instance registrations elsewhere.
            if (scope.PoolConfig != null)
                builder.RegisterInstance(scope.PoolConfig);

            builder.Register<PrefabPool>(Lifetime.Singleton).As<IPrefabPool>().AsSelf();
            builder.RegisterComponentInHierarchy<CardVfxPool>().AsSelf();
        }
    }
}
