// Small working replacement for VContainer: one registration and the fluent builder the DI files chain on it.
using System;
using System.Collections.Generic;

namespace VContainer
{
    public class RegistrationBuilder
    {
        internal readonly Type ImplementationType;
        internal readonly Type DefaultServiceType;
        internal readonly Lifetime Lifetime;
        internal readonly List<Type> ExplicitTypes = new();
        internal readonly List<(Type Type, object Value)> Parameters = new();
        internal bool Self;
        internal bool Interfaces;
        internal bool HasInstance;
        internal object Instance;
        // Makes the object instead of a constructor call (factories, scene components); Owned = the container made it.
        internal Func<IObjectResolver, object> Create;
        internal bool Owned = true;
        internal bool IsComponent;
        internal bool ResolveOnBuild;

        internal RegistrationBuilder(Type implementationType, Type defaultServiceType, Lifetime lifetime)
        {
            ImplementationType = implementationType;
            DefaultServiceType = defaultServiceType;
            Lifetime = lifetime;
        }

        public RegistrationBuilder As<TInterface>() => As(typeof(TInterface));

        public RegistrationBuilder As(Type type)
        {
            ExplicitTypes.Add(type);
            return this;
        }

        public RegistrationBuilder AsSelf()
        {
            Self = true;
            return this;
        }

        public RegistrationBuilder AsImplementedInterfaces()
        {
            Interfaces = true;
            return this;
        }

        public RegistrationBuilder WithParameter<T>(T value) => WithParameter(typeof(T), value);

        public RegistrationBuilder WithParameter(Type type, object value)
        {
            Parameters.Add((type, value));
            return this;
        }

        // With no As*, a registration answers to its own (or its declared) type only.
        internal List<Type> ServiceTypes()
        {
            var types = new List<Type>(ExplicitTypes);
            if (Self) types.Add(ImplementationType);
            if (Interfaces) types.AddRange(ImplementationType.GetInterfaces());
            if (types.Count == 0) types.Add(DefaultServiceType);
            return types;
        }
    }
}
