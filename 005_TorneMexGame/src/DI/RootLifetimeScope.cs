/*
 * Root scope whose only registration binds ISceneLoader to the existing SceneLoader.Instance
 * through a factory.
 */
using TorneMex.Core.SceneManagement;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.DI
{
    public sealed class RootLifetimeScope : LifetimeScope
    {
        protected override void Configure(IContainerBuilder builder)
        {
            builder.Register<ISceneLoader>(_ => SceneLoader.Instance, Lifetime.Singleton);
        }
    }
}
