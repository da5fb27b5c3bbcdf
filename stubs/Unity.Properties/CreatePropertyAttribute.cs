// Stand-in for Unity.Properties (Unity's property bags for UI data binding): the marker does nothing here.
using System;

namespace Unity.Properties
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class CreatePropertyAttribute : Attribute { }
}
