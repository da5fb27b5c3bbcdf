/*
 * Declares an internal marker attribute in the Microsoft.CodeAnalysis namespace; it has no
 * members.
 */
using System;

#nullable enable
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
        public EmbeddedAttribute()
        {
        }
    }

}
