/*
 * Declares internally the attribute that records nullable reference annotations on classes,
 * members, parameters, return values and generic parameters.
 */
using System;

#nullable enable
namespace System.Runtime.CompilerServices
{
    [global::System.AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        Inherited = false, AllowMultiple = false)]
    internal sealed class NullableAttribute : global::System.Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte flag)
        {
            // The single-flag form stores one byte that applies to the whole annotated type.
            NullableFlags = new byte[1] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            // The array form keeps one flag per type component; the array is stored as given.
            NullableFlags = flags;
        }
    }
}
