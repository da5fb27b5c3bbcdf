// Small working replacement for VContainer: the resolver (constructor and [Inject] method injection, lists of every registration).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VContainer
{
    public interface IObjectResolver : IDisposable
    {
        object Resolve(Type type);
    }

    public static class ObjectResolverExtensions
    {
        public static T Resolve<T>(this IObjectResolver resolver) => (T)resolver.Resolve(typeof(T));
    }

    public sealed class Container : IObjectResolver
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private readonly Dictionary<Type, List<RegistrationBuilder>> _map = new();
        private readonly Dictionary<RegistrationBuilder, object> _singletons = new();
        private readonly HashSet<RegistrationBuilder> _resolving = new();
        private readonly List<IDisposable> _disposables = new();
        private bool _disposed;

        internal Container(IEnumerable<RegistrationBuilder> registrations)
        {
            foreach (RegistrationBuilder registration in registrations)
            {
                foreach (Type type in registration.ServiceTypes().Distinct())
                {
                    if (!_map.TryGetValue(type, out List<RegistrationBuilder> list)) _map[type] = list = new();
                    list.Add(registration);
                }
            }
        }

        public object Resolve(Type type)
        {
            if (type == typeof(IObjectResolver)) return this;
            if (_map.TryGetValue(type, out List<RegistrationBuilder> list)) return Resolve(list[^1]);
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IReadOnlyList<>) ||
                                       type.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
            {
                return ResolveAll(type.GetGenericArguments()[0]);
            }
            throw new VContainerException(type, "No such registration of type.");
        }

        // Every registration answering to elementType, in registration order (empty when none).
        internal Array ResolveAll(Type elementType)
        {
            _map.TryGetValue(elementType, out List<RegistrationBuilder> list);
            list ??= new List<RegistrationBuilder>();
            Array items = Array.CreateInstance(elementType, list.Count);
            for (int i = 0; i < list.Count; i++) items.SetValue(Resolve(list[i]), i);
            return items;
        }

        internal object Resolve(RegistrationBuilder registration)
        {
            if (_singletons.TryGetValue(registration, out object existing)) return existing;
            if (!_resolving.Add(registration))
                throw new VContainerException(registration.ImplementationType, "Circular dependency detected.");
            try
            {
                object instance = registration.HasInstance ? registration.Instance
                    : registration.Create != null ? registration.Create(this)
                    : Construct(registration);
                if (registration.Lifetime != Lifetime.Transient) _singletons[registration] = instance;
                if ((!registration.HasInstance && registration.Create == null) || registration.IsComponent)
                    InjectMembers(instance, registration);
                if (instance is IDisposable disposable && !_disposables.Contains(disposable) &&
                    (registration.Owned || registration.ServiceTypes().Contains(typeof(IDisposable))))
                {
                    _disposables.Add(disposable);
                }
                return instance;
            }
            finally
            {
                _resolving.Remove(registration);
            }
        }

        // The [Inject] constructor, else the public one with the most parameters.
        private object Construct(RegistrationBuilder registration)
        {
            Type type = registration.ImplementationType;
            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? constructors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new VContainerException(type, "No public constructor to inject.");
            return constructor.Invoke(Arguments(constructor, registration));
        }

        private object[] Arguments(MethodBase method, RegistrationBuilder registration)
        {
            ParameterInfo[] parameters = method.GetParameters();
            var args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo parameter = parameters[i];
                // An optional parameter that nothing is registered for keeps its default.
                args[i] = TryParameter(registration, parameter.ParameterType, out object value) ? value
                    : parameter.HasDefaultValue && !_map.ContainsKey(parameter.ParameterType) ? parameter.DefaultValue
                    : Resolve(parameter.ParameterType);
            }
            return args;
        }

        private static bool TryParameter(RegistrationBuilder registration, Type type, out object value)
        {
            foreach ((Type Type, object Value) p in registration.Parameters)
            {
                if (p.Type == type)
                {
                    value = p.Value;
                    return true;
                }
            }
            value = null;
            return false;
        }

        // [Inject] methods, base types before derived ones.
        private void InjectMembers(object instance, RegistrationBuilder registration)
        {
            // Only [Inject] methods are called here, while VContainer also fills [Inject] fields
            // and properties, which stay unset in this container.
            if (instance == null) return;
            var chain = new List<Type>();
            for (Type t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (Type type in chain)
            {
                foreach (MethodInfo method in type.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute))))
                    method.Invoke(instance, Arguments(method, registration));
            }
        }

        // Disposes, newest first, what the container made and what was registered as IDisposable.
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            for (int i = _disposables.Count - 1; i >= 0; i--) _disposables[i].Dispose();
            _disposables.Clear();
            _singletons.Clear();
        }
    }
}
