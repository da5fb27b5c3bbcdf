// Stand-in for Unity.Entities (Unity's ECS): entity handle, component kinds, component types and the attributes the project uses.
using System;

namespace Unity.Entities
{
    public struct Entity : IEquatable<Entity>
    {
        public int Index, Version;
        public static readonly Entity Null = default;
        public bool Equals(Entity o) => Index == o.Index && Version == o.Version;
        public override bool Equals(object o) => o is Entity e && Equals(e);
        public override int GetHashCode() => Index * 397 ^ Version;
        public static bool operator ==(Entity a, Entity b) => a.Equals(b);
        public static bool operator !=(Entity a, Entity b) => !a.Equals(b);
        public override string ToString() => this == Null ? "Entity.Null" : $"Entity({Index}:{Version})";
    }

    public interface IComponentData { }
    public interface IBufferElementData { }
    public interface IEnableableComponent { }

    /// <summary>Marks an entity as a prefab: queries skip it unless they ask for prefabs.</summary>
    public struct Prefab : IComponentData { }

    public struct ComponentType
    {
        public Type TypeIndex;
        public static ComponentType ReadWrite<T>() => new() { TypeIndex = typeof(T) };
        /// <summary>
        /// ReadOnly gives the same value as ReadWrite in this stub, since no access mode is kept.
        /// In Unity, ReadOnly marks the type as read-only access.
        /// </summary>
        public static ComponentType ReadOnly<T>() => new() { TypeIndex = typeof(T) };
        public static implicit operator ComponentType(Type t) => new() { TypeIndex = t };
    }

    [Flags]
    public enum EntityQueryOptions { IncludePrefab = 1, FilterWriteGroup = 4, IgnoreComponentEnabledState = 8 }

    [Flags]
    public enum TransformUsageFlags { None = 0, Dynamic = 2, WorldSpace = 4 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class UpdateInGroupAttribute : Attribute
    {
        public UpdateInGroupAttribute(Type groupType) { GroupType = groupType; }
        public Type GroupType { get; }
        public bool OrderFirst { get; set; }
        public bool OrderLast { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class UpdateBeforeAttribute : Attribute
    {
        public UpdateBeforeAttribute(Type systemType) { SystemType = systemType; }
        public Type SystemType { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public sealed class UpdateAfterAttribute : Attribute
    {
        public UpdateAfterAttribute(Type systemType) { SystemType = systemType; }
        public Type SystemType { get; }
    }

    /// <summary>Query attributes of an IJobEntity struct (what Unity's source generator reads).</summary>
    public abstract class JobQueryAttribute : Attribute
    {
        protected JobQueryAttribute(Type[] types) { Types = types; }
        public Type[] Types { get; }
    }
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)] public sealed class WithAllAttribute : JobQueryAttribute { public WithAllAttribute(params Type[] types) : base(types) { } }
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = true)] public sealed class WithDisabledAttribute : JobQueryAttribute { public WithDisabledAttribute(params Type[] types) : base(types) { } }

    [AttributeUsage(AttributeTargets.Parameter)] public sealed class ChunkIndexInQueryAttribute : Attribute { }

    /// <summary>Elements kept inside the chunk in Unity; storage here is always a managed list.</summary>
    [AttributeUsage(AttributeTargets.Struct)]
    public sealed class InternalBufferCapacityAttribute : Attribute { public InternalBufferCapacityAttribute(int capacity) { } }
}
