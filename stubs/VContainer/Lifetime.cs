// Small working replacement for VContainer: lifetimes, the [Inject] marker and the container's error type.
using System;

namespace VContainer
{
    public enum Lifetime
    {
        Transient,
        Singleton
    }

    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InjectAttribute : Attribute
    {
    }

    public sealed class VContainerException : Exception
    {
        public VContainerException(Type type, string message) : base($"{type?.FullName}: {message}")
        {
        }
    }
}
