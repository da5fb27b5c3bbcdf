/*
 * Declares internally the attribute that sets a default nullable flag for a type or method, used
 * by members that carry no NullableAttribute of their own.
 */
using System;

#nullable enable
namespace System.Runtime.CompilerServices
{
    [global::System.AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method |
        AttributeTargets.Interface | AttributeTargets.Delegate,
        Inherited = false, AllowMultiple = false)]
    internal sealed class NullableContextAttribute : global::System.Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
}
