// Stand-in for Unity.Entities (Unity's ECS): EntityCommandBuffer (and its ParallelWriter) that records changes and plays
// them back in order, with deferred entities from CreateEntity/Instantiate; the command buffer systems that play them.
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace Unity.Entities
{
    public struct EntityCommandBuffer : IDisposable
    {
        sealed class Data
        {
            public readonly List<Action<EntityManager, Dictionary<int, Entity>>> Commands = new();
            public int Deferred;
            public bool Disposed;
        }

        readonly Data _d;
        public EntityCommandBuffer(Allocator allocator) { _d = new Data(); }
        public bool IsCreated => _d != null && !_d.Disposed;

        void Rec(Action<EntityManager, Dictionary<int, Entity>> command)
        {
            if (!IsCreated) throw new ObjectDisposedException(nameof(EntityCommandBuffer));
            _d.Commands.Add(command);
        }

        /// <summary>A placeholder (negative index) that playback maps to the entity it really creates.</summary>
        Entity Defer(Func<EntityManager, Dictionary<int, Entity>, Entity> make)
        {
            var e = new Entity { Index = -++_d.Deferred, Version = 1 };
            Rec((em, map) => map[e.Index] = make(em, map));
            return e;
        }

        static Entity R(Dictionary<int, Entity> map, Entity e) => e.Index < 0 ? map[e.Index] : e;

        public Entity CreateEntity() => Defer((em, _) => em.CreateEntity());
        public Entity CreateEntity(EntityArchetype archetype) => Defer((em, _) => em.CreateEntity(archetype));
        public Entity Instantiate(Entity prefab) => Defer((em, m) => em.Instantiate(R(m, prefab)));
        public void DestroyEntity(Entity e) => Rec((em, m) => em.DestroyEntity(R(m, e)));
        public void AddComponent<T>(Entity e) where T : struct, IComponentData => Rec((em, m) => em.AddComponent<T>(R(m, e)));
        public void AddComponent<T>(Entity e, T component) where T : struct, IComponentData => Rec((em, m) => em.AddComponentData(R(m, e), component));
        public void SetComponent<T>(Entity e, T component) where T : struct, IComponentData => Rec((em, m) => em.SetComponentData(R(m, e), component));
        public void SetComponentEnabled<T>(Entity e, bool value) where T : struct, IEnableableComponent => Rec((em, m) => em.SetComponentEnabled<T>(R(m, e), value));
        public void AppendToBuffer<T>(Entity e, T element) where T : struct, IBufferElementData => Rec((em, m) => em.GetBuffer<T>(R(m, e)).Add(element));

        /// <summary>Returns the buffer to fill now; playback gives the entity a buffer with these elements.</summary>
        public DynamicBuffer<T> SetBuffer<T>(Entity e) where T : struct, IBufferElementData
        {
            var list = new List<T>();
            Rec((em, m) =>
            {
                var b = em.AddBuffer<T>(R(m, e));
                b.Clear();
                foreach (var x in list) b.Add(x);
            });
            return new DynamicBuffer<T>(list);
        }

        public void Playback(EntityManager entityManager)
        {
            if (!IsCreated) throw new ObjectDisposedException(nameof(EntityCommandBuffer));
            var map = new Dictionary<int, Entity>();
            var commands = _d.Commands.ToArray();
            // Clearing the list means a second Playback runs nothing, whereas Unity's default
            // single-playback buffer throws when it is played back twice.
            _d.Commands.Clear();
            foreach (var c in commands) c(entityManager, map);
        }

        public void Dispose()
        {
            if (_d == null) return;
            _d.Disposed = true;
            _d.Commands.Clear();
        }

        public ParallelWriter AsParallelWriter() => new(this);

        /// <summary>Jobs run one after another here, so commands keep the order they were recorded in.</summary>
        public struct ParallelWriter
        {
            readonly EntityCommandBuffer _b;
            internal ParallelWriter(EntityCommandBuffer b) { _b = b; }
            /// <summary>
            /// Every sortKey is ignored here, so commands play back in the order they were
            /// recorded. Unity's playback instead sorts commands from parallel writers by sortKey,
            /// so code must not depend on the order seen here.
            /// </summary>
            public Entity CreateEntity(int sortKey) => _b.CreateEntity();
            public void DestroyEntity(int sortKey, Entity e) => _b.DestroyEntity(e);
            public void AddComponent<T>(int sortKey, Entity e, T component) where T : struct, IComponentData => _b.AddComponent(e, component);
            public void SetComponent<T>(int sortKey, Entity e, T component) where T : struct, IComponentData => _b.SetComponent(e, component);
            public void SetComponentEnabled<T>(int sortKey, Entity e, bool value) where T : struct, IEnableableComponent => _b.SetComponentEnabled<T>(e, value);
            public void AppendToBuffer<T>(int sortKey, Entity e, T element) where T : struct, IBufferElementData => _b.AppendToBuffer(e, element);
        }
    }

    /// <summary>Plays back, when it updates, every buffer made from it since its last update.</summary>
    public abstract class EntityCommandBufferSystem : SystemBase
    {
        readonly List<EntityCommandBuffer> _pending = new();

        public EntityCommandBuffer CreateCommandBuffer()
        {
            var b = new EntityCommandBuffer(Allocator.TempJob);
            _pending.Add(b);
            return b;
        }

        protected void AddSingleton<T>(T singleton) where T : struct, IComponentData
            => EntityManager.AddComponentData(EntityManager.CreateEntity(), singleton);

        protected override void OnUpdate()
        {
            var due = _pending.ToArray();
            _pending.Clear();
            foreach (var b in due)
                try { b.Playback(EntityManager); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
                finally { b.Dispose(); }
        }
    }

    [UpdateInGroup(typeof(InitializationSystemGroup), OrderFirst = true)]
    public class BeginInitializationEntityCommandBufferSystem : EntityCommandBufferSystem
    {
        public struct Singleton : IComponentData
        {
            internal EntityCommandBufferSystem System;
            public EntityCommandBuffer CreateCommandBuffer(WorldUnmanaged world) => System.CreateCommandBuffer();
        }
        protected override void OnCreate() => AddSingleton(new Singleton { System = this });
    }

    [UpdateInGroup(typeof(SimulationSystemGroup), OrderLast = true)]
    public class EndSimulationEntityCommandBufferSystem : EntityCommandBufferSystem
    {
        public struct Singleton : IComponentData
        {
            internal EntityCommandBufferSystem System;
            public EntityCommandBuffer CreateCommandBuffer(WorldUnmanaged world) => System.CreateCommandBuffer();
        }
        protected override void OnCreate() => AddSingleton(new Singleton { System = this });
    }
}
