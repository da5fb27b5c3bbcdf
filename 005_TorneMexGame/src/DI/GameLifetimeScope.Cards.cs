/*
 * Registers card gameplay: DrawManager comes from the scene, and the draw config, both decks and
 * the poker modifiers become instances. Caster, spell hand and poker hand are singletons
 * resolvable by concrete type. The poker selection service is bound both ways, and the spell-cast
 * orchestrator only through its interfaces.
 */
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Shared;
using TorneMex.Cards.Spell.Logic;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    internal static class GameLifetimeScopeCards
    {
        public static void RegisterCards(this IContainerBuilder builder, GameLifetimeScope scope)
        {
            builder.RegisterComponentInHierarchy<DrawManager>();

            builder.RegisterInstance(scope.DrawConfig);
            builder.RegisterInstance(scope.PokerDeck);
            builder.RegisterInstance(scope.SpellDeck);
            builder.RegisterInstance(scope.PokerModifiers);

            builder.Register<SpellCaster>(Lifetime.Singleton)
                .AsSelf();
            builder.Register<SpellHand>(Lifetime.Singleton)
                .AsSelf();
            builder.Register<PokerHand>(Lifetime.Singleton)
                .AsSelf();
            builder.Register<PokerSelectionService>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
            builder.Register<SpellCastOrchestrator>(Lifetime.Singleton)
                .AsImplementedInterfaces();
        }
    }
}
