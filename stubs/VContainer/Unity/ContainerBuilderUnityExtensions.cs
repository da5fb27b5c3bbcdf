// Small working replacement for VContainer: entry-point and scene-component registrations.
using UnityEngine;

namespace VContainer.Unity
{
    public static class ContainerBuilderUnityExtensions
    {
        // An entry point answers to every interface it implements, so the scope finds its callbacks.
        public static RegistrationBuilder RegisterEntryPoint<T>(this IContainerBuilder builder, Lifetime lifetime = Lifetime.Singleton)
            => builder.Register<T>(lifetime).AsImplementedInterfaces();

        // The live component already among the scene's objects; it is injected when the container is built.
        public static RegistrationBuilder RegisterComponentInHierarchy<T>(this IContainerBuilder builder) where T : Component
            => builder.Register(new RegistrationBuilder(typeof(T), typeof(T), Lifetime.Singleton)
            {
                IsComponent = true,
                ResolveOnBuild = true,
                Owned = false,
                Create = _ => FindLive<T>()
            });

        // A fresh GameObject carrying the component, made and injected when something first resolves it.
        public static RegistrationBuilder RegisterComponentOnNewGameObject<T>(this IContainerBuilder builder, Lifetime lifetime, string name = null)
            where T : Component
            => builder.Register(new RegistrationBuilder(typeof(T), typeof(T), lifetime)
            {
                IsComponent = true,
                Create = _ => new GameObject(name ?? typeof(T).Name).AddComponent<T>()
            });

        private static T FindLive<T>() where T : Component
        {
            T[] found = Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            if (found.Length == 0)
                throw new VContainerException(typeof(T), "Component is not found in the scene hierarchy.");
            return found[0];
        }
    }
}
