// Small working replacement for VContainer: the builder the composition roots fill, and its Register* calls.
using System;
using System.Collections.Generic;

namespace VContainer
{
    public interface IContainerBuilder
    {
        RegistrationBuilder Register(RegistrationBuilder registration);
    }

    public sealed class ContainerBuilder : IContainerBuilder
    {
        private readonly List<RegistrationBuilder> _registrations = new();

        public RegistrationBuilder Register(RegistrationBuilder registration)
        {
            _registrations.Add(registration);
            return registration;
        }

        // Scene components in the hierarchy are found and injected as soon as the container exists.
        public IObjectResolver Build()
        {
            var container = new Container(_registrations);
            foreach (RegistrationBuilder registration in _registrations)
            {
                if (registration.ResolveOnBuild) container.Resolve(registration);
            }
            return container;
        }
    }

    public static class ContainerBuilderExtensions
    {
        public static RegistrationBuilder Register<T>(this IContainerBuilder builder, Lifetime lifetime)
            => builder.Register(new RegistrationBuilder(typeof(T), typeof(T), lifetime));

        public static RegistrationBuilder Register<TInterface, TImplementation>(this IContainerBuilder builder, Lifetime lifetime)
            where TImplementation : TInterface
            => builder.Register(new RegistrationBuilder(typeof(TImplementation), typeof(TInterface), lifetime));

        public static RegistrationBuilder Register<T>(this IContainerBuilder builder, Func<IObjectResolver, T> factory, Lifetime lifetime)
            => builder.Register(new RegistrationBuilder(typeof(T), typeof(T), lifetime) { Create = r => factory(r), Owned = false });

        // The container never disposes an instance it was handed, unless it is registered as IDisposable.
        public static RegistrationBuilder RegisterInstance<T>(this IContainerBuilder builder, T instance)
            => builder.Register(new RegistrationBuilder(typeof(T), typeof(T), Lifetime.Singleton)
            {
                HasInstance = true,
                Instance = instance,
                Owned = false
            });
    }
}
