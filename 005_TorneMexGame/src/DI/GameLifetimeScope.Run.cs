/*
 * Registers the services that make up a run: leveling, run and milestone-catalog assets as
 * instances, plus singletons for UI input, XP, timer, stats, milestone evaluation, telemetry, run
 * lifecycle, game state and slow motion. Most are bound both by interface and by concrete type.
 * The milestone evaluator and telemetry observer are reachable only through their interfaces, and
 * the analytics adapter only as ITelemetryService.
 */
using TorneMex.Core.Input;
using TorneMex.Core.Telemetry;
using TorneMex.Game.Milestones.Data;
using TorneMex.Game.UI.Input;
using TorneMex.Game.UI.HUD.Managers;
using TorneMex.Game.UI.PauseMenu.Managers;
using TorneMex.Game.Run;
using TorneMex.Game.Run.Data;
using TorneMex.Game.Run.Services;
using TorneMex.Game.SlowMo;
using TorneMex.Game.State;
using TorneMex.Game.Telemetry;
using TorneMex.Game.UI.CardPick;
using TorneMex.Game.UI.GameOver;
using TorneMex.Game.Milestones.Services;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    internal static class GameLifetimeScopeRun
    {
        public static void RegisterRun(this IContainerBuilder builder, GameLifetimeScope scope)
        {
            builder.RegisterInstance(scope.LevelingConfig);
            builder.RegisterInstance(scope.RunConfig);
            builder.RegisterInstance(scope.MilestoneCatalog);

            builder.Register<UIInputActions>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
            builder.Register<RunXPService>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
            builder.Register<RunTimerService>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
            builder.Register<RunStatsService>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
            builder.Register<MilestoneEvaluationService>(Lifetime.Singleton)
                .AsImplementedInterfaces();
            // Telemetry consumers see only ITelemetryService; the concrete adapter class cannot be
            // injected by name.
            builder.Register<GameAnalyticsTelemetryAdapter>(Lifetime.Singleton)
                .As<ITelemetryService>();
            builder.Register<TelemetryObserver>(Lifetime.Singleton)
                .AsImplementedInterfaces();
            builder.Register<RunLifecycleHandler>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
            builder.Register<GameStateService>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();

            // SlowMoService's config and the scene's InputReader asset are registered here as
            // instances.
            builder.RegisterInstance(scope.SlowMoConfig);
            builder.RegisterInstance(scope.InputReader);
            builder.Register<SlowMoService>(Lifetime.Singleton)
                .AsImplementedInterfaces()
                .AsSelf();
        }
    }
}
