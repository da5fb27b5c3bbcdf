// Stand-in for Unity.Entities (Unity's ECS): World, its time, systems (ISystem and SystemBase), groups with Unity's
// ordering rules, and DefaultWorldInitialization, which creates every system type found in the loaded assemblies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.Entities
{
    public readonly struct TimeData
    {
        public readonly float DeltaTime;
        public TimeData(float deltaTime) { DeltaTime = deltaTime; }
    }

    public readonly struct WorldUnmanaged
    {
        internal readonly World World;
        internal WorldUnmanaged(World world) { World = world; }
        public TimeData Time => World.Time;
    }

    public sealed class World : IDisposable
    {
        static readonly Type[] RootGroups = { typeof(InitializationSystemGroup), typeof(SimulationSystemGroup), typeof(PresentationSystemGroup) };
        public static World DefaultGameObjectInjectionWorld { get; set; }
        internal readonly EntityStore Store = new();
        internal readonly List<SystemState> Systems = new();
        /// <summary>
        /// The name is ignored here and the world keeps no Name, whereas Unity's World stores it as
        /// Name.
        /// </summary>
        public World(string name) { }
        public bool IsCreated { get; private set; } = true;
        public EntityManager EntityManager => new(this);
        /// <summary>Taken from UnityEngine.Time at the start of each Update.</summary>
        public TimeData Time { get; private set; }

        public T GetExistingSystemManaged<T>() where T : ComponentSystemBase
            => Systems.Select(s => s.Managed).OfType<T>().FirstOrDefault();

        public void Update()
        {
            Time = new TimeData(UnityEngine.Time.deltaTime);
            foreach (var root in RootGroups) GetExisting(root)?.Update();
        }

        internal SystemState GetExisting(Type t) => Systems.FirstOrDefault(s => s.Type == t);

        /// <summary>Creates the systems (and the groups they name), places each in its group, orders every group,
        /// then calls OnCreate on all of them (an exception is logged, as Unity does).</summary>
        internal void CreateSystems(IEnumerable<Type> types)
        {
            var fresh = new List<SystemState>();
            void Create(Type t)
            {
                if (GetExisting(t) != null) return;
                var s = new SystemState(this, t);
                Systems.Add(s); fresh.Add(s);
                if (!RootGroups.Contains(t)) Create(GroupOf(t).GroupType);
            }
            foreach (var t in RootGroups.Concat(types)) Create(t);
            foreach (var s in fresh.Where(s => !RootGroups.Contains(s.Type)))
                ((ComponentSystemGroup)GetExisting(GroupOf(s.Type).GroupType).Managed).Children.Add(s);
            foreach (var g in Systems.Select(s => s.Managed).OfType<ComponentSystemGroup>()) g.SortSystems();
            foreach (var s in fresh)
                try { s.Create(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        internal static UpdateInGroupAttribute GroupOf(Type t)
            => t.GetCustomAttribute<UpdateInGroupAttribute>() ?? new UpdateInGroupAttribute(typeof(SimulationSystemGroup));

        public void Dispose()
        {
            if (!IsCreated) return;
            for (int i = Systems.Count - 1; i >= 0; i--) Systems[i].Destroy();
            Systems.Clear();
            IsCreated = false;
            if (DefaultGameObjectInjectionWorld == this) DefaultGameObjectInjectionWorld = null;
        }
    }

    public static class DefaultWorldInitialization
    {
        /// <summary>
        /// editorWorld is ignored, and the world is not added to the player loop, so it updates
        /// only when World.Update is called; Unity's Initialize adds it to the player loop.
        /// </summary>
        public static World Initialize(string defaultWorldName, bool editorWorld = false)
        {
            var world = new World(defaultWorldName);
            // No type is left out for DisableAutoCreation here, unlike Unity, which skips types
            // marked with it.
            world.CreateSystems(AllSystemTypes());
            World.DefaultGameObjectInjectionWorld = world;
            return world;
        }

        /// <summary>Every concrete ISystem struct and ComponentSystemBase class in the loaded assemblies.</summary>
        internal static IEnumerable<Type> AllSystemTypes() => LoadedTypes().Where(t => !t.IsAbstract && !t.ContainsGenericParameters && t != typeof(ComponentSystemGroup)
            && (t.IsValueType && typeof(ISystem).IsAssignableFrom(t) || t.IsSubclassOf(typeof(ComponentSystemBase))));

        internal static IEnumerable<Type> LoadedTypes()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || a.GetName().Name is var n && (n.StartsWith("System") || n.StartsWith("Microsoft") || n.StartsWith("xunit") || n == "mscorlib" || n == "netstandard")) continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.OrderBy(t => t.FullName, StringComparer.Ordinal)) yield return t;
            }
        }
    }
}
