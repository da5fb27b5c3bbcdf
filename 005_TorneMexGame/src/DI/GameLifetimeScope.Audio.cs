/*
 * Wires each audio area by registering its config asset as an instance, then a singleton service
 * that takes that config from the container. Card, spell-delivery, player, enemy, ambient,
 * progression and music services are bound only through the interfaces they implement, so none can
 * be resolved by concrete type. The UI audio service is the exception.
 */
using TorneMex.Cards.Audio;
using TorneMex.Game.Audio.Player;
using TorneMex.Game.Enemies.Audio;
using TorneMex.Game.Run.Audio;
using TorneMex.UI.Audio;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    internal static class GameLifetimeScopeAudio
    {
        public static void RegisterAudio(this IContainerBuilder builder, GameLifetimeScope scope)
        {
            builder.RegisterInstance(scope.CardAudioConfig);
            // Without AsSelf, asking the container for CardAudioService itself fails; callers must
            // ask for one of its interfaces.
            builder.Register<CardAudioService>(Lifetime.Singleton)
                .AsImplementedInterfaces();
            builder.Register<SpellDeliveryAudioService>(Lifetime.Singleton)
                .AsImplementedInterfaces();

            builder.RegisterInstance(scope.UISoundConfig);
            // Registered only as its concrete type, so consumers inject UIAudioService directly
            // rather than an interface.
            builder.Register<UIAudioService>(Lifetime.Singleton);

            builder.RegisterInstance(scope.PlayerAudioConfig);
            builder.Register<PlayerAudioService>(Lifetime.Singleton)
                .AsImplementedInterfaces();

            builder.RegisterInstance(scope.EnemyAudioConfig);
            builder.Register<EnemyAudioService>(Lifetime.Singleton)
                .AsImplementedInterfaces();

            builder.RegisterInstance(scope.AmbientAudioConfig);
            builder.Register<AmbientAudioService>(Lifetime.Singleton)
                .AsImplementedInterfaces();

            builder.RegisterInstance(scope.ProgressionAudioConfig);
            builder.Register<ProgressionAudioService>(Lifetime.Singleton)
                .AsImplementedInterfaces();

            builder.RegisterInstance(scope.MusicConfig);
            builder.Register<MusicService>(Lifetime.Singleton)
                .AsImplementedInterfaces();
        }
    }
}
