/*
 * Wires the save system into a VContainer builder: a directory provider, five save modules, the
 * save service, a bootstrapper entry point that loads the active slot during Initialize, and a
 * lifecycle bridge component on its own GameObject that receives the auto-save interval.
 */
using TorneMex.Core.Save.Modules;
using TorneMex.Core.Save.Services;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Core.Save
{
    /// <summary>
    /// VContainer composition-root helper.
    /// </summary>
    public static class SaveCompositionExtensions
    {
        public const float DefaultAutoSaveSeconds = 60f;

        public static void AddSaveSystem(this IContainerBuilder builder, float autoSaveSeconds = DefaultAutoSaveSeconds)
        {
            builder.Register<ISaveDirectoryProvider, PersistentDataPathProvider>(Lifetime.Singleton);

            RegisterModule<MetaCurrencyModule>(builder);
            RegisterModule<AchievementsModule>(builder);
            RegisterModule<UnlocksModule>(builder);
            RegisterModule<RunStatsModule>(builder);
            RegisterModule<MilestoneProgressModule>(builder);

            builder.Register<ISaveService, SaveService>(Lifetime.Singleton);

            builder.RegisterEntryPoint<SaveBootstrapper>();

            // WithParameter hands autoSaveSeconds, 60 by default, to the bridge's injection by its
            // float type.
            builder.RegisterComponentOnNewGameObject<SaveServiceLifecycleBridge>(Lifetime.Singleton, name: "SaveLifecycleBridge")
                .WithParameter(autoSaveSeconds)
                .AsImplementedInterfaces()
                .AsSelf();
        }

        private static void RegisterModule<TModule>(IContainerBuilder builder)
            where TModule : class, ISaveModule
        {
            // Each module is one singleton registered under both its own type and ISaveModule, so
            // code asking for the concrete module and code collecting all ISaveModule
            // registrations share the same instance.
            builder.Register<TModule>(Lifetime.Singleton)
                .AsSelf()
                .As<ISaveModule>();
        }
    }
}
