// Stand-in for Unity.Entities (Unity's ECS) baking: Baker<T> and a small helper that bakes authoring GameObjects into a
// world as a subscene bake does: one entity per GameObject, every Baker<T> run over its matching components, transform
// components as the usage flags ask, and a Prefab tag on GameObjects reached only through GetEntity(gameObject, flags).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Entities
{
    public abstract class BakerBase
    {
        internal Baking Context;
        internal GameObject Current;
        internal abstract Type AuthoringType { get; }
        internal abstract void Run(Component authoring);
    }

    public abstract class Baker<TAuthoring> : BakerBase where TAuthoring : Component
    {
        public abstract void Bake(TAuthoring authoring);
        internal override Type AuthoringType => typeof(TAuthoring);
        internal override void Run(Component authoring) => Bake((TAuthoring)authoring);

        public Entity GetEntity(TransformUsageFlags flags) => Context.EntityFor(Current, flags);
        public Entity GetEntity(GameObject authoring, TransformUsageFlags flags) => authoring == null ? Entity.Null : Context.EntityFor(authoring, flags);

        public void AddComponent<T>(Entity entity) where T : struct, IComponentData => Context.Add(entity, typeof(T), new T());
        public void AddComponent<T>(Entity entity, in T component) where T : struct, IComponentData => Context.Add(entity, typeof(T), component);
        public DynamicBuffer<T> AddBuffer<T>(Entity entity) where T : struct, IBufferElementData
        {
            Context.Add(entity, typeof(T), new List<T>());
            return Context.World.EntityManager.GetBuffer<T>(entity);
        }
        public void SetComponentEnabled<T>(Entity entity, bool enabled) where T : struct, IEnableableComponent
            => Context.World.EntityManager.SetComponentEnabled<T>(entity, enabled);

        /// <summary>Hands a blob made in the bake to the bake's store, which keys blobs by content: a blob equal to one
        /// already stored is disposed and the stored one is shared.</summary>
        public void AddBlobAsset<T>(ref BlobAssetReference<T> blobAssetReference, out Hash128 objectHash) where T : unmanaged
        {
            object content = blobAssetReference.Value;
            objectHash = new Hash128((ulong)content.GetHashCode(), 0);
            if (Context.Blobs.TryGetValue(content, out object stored))
            {
                blobAssetReference.Dispose();
                blobAssetReference = (BlobAssetReference<T>)stored;
            }
            else Context.Blobs[content] = blobAssetReference;
        }

        /// <summary>Unity re-bakes when a dependency changes; this bake runs once, so there is nothing to record.</summary>
        public void DependsOn<T>(T dependency) where T : UnityEngine.Object { }
    }

    public sealed class Baking
    {
        internal readonly World World;
        internal readonly Dictionary<object, object> Blobs = new();
        readonly Dictionary<GameObject, (Entity entity, TransformUsageFlags flags)> _map = new();
        readonly HashSet<GameObject> _scene = new(), _baked = new();
        readonly Queue<GameObject> _pending = new();
        static Dictionary<Type, BakerBase[]> _bakers;

        Baking(World world) { World = world; }

        /// <summary>Bakes the roots (and their children) as scene objects, plus every GameObject their bakers reference,
        /// which becomes a prefab entity. Returns the roots' entities.</summary>
        public static Entity[] Bake(World world, params GameObject[] authoringRoots)
        {
            var b = new Baking(world);
            foreach (var r in authoringRoots) b._scene.UnionWith(Tree(r));
            foreach (var r in authoringRoots) b.EntityFor(r, TransformUsageFlags.None);
            while (b._pending.Count > 0) b.BakeObject(b._pending.Dequeue());
            b.Finish();
            return authoringRoots.Select(r => b._map[r].entity).ToArray();
        }

        static IEnumerable<GameObject> Tree(GameObject root) => root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject);

        internal Entity EntityFor(GameObject go, TransformUsageFlags flags)
        {
            if (!_map.TryGetValue(go, out var info))
            {
                info.entity = World.EntityManager.CreateEntity();
                foreach (var g in Tree(go)) if (g != go && !_map.ContainsKey(g)) _pending.Enqueue(g);
                _pending.Enqueue(go);
            }
            _map[go] = (info.entity, info.flags | flags);
            return info.entity;
        }

        internal void Add(Entity e, Type t, object value)
        {
            if (World.EntityManager.HasComponent(e, t)) throw new InvalidOperationException($"Baking: {t.Name} was already added to {e}.");
            World.Store.Add(e, t, value);
        }

        void BakeObject(GameObject go)
        {
            if (!_baked.Add(go)) return;
            EntityFor(go, TransformUsageFlags.None);
            _bakers ??= DefaultWorldInitialization.LoadedTypes()
                .Where(t => !t.IsAbstract && !t.ContainsGenericParameters && t.IsSubclassOf(typeof(BakerBase)))
                .Select(t => (BakerBase)Activator.CreateInstance(t, true))
                .GroupBy(b => b.AuthoringType).ToDictionary(g => g.Key, g => g.ToArray());
            foreach (var c in go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go))
                foreach (var baker in _bakers.TryGetValue(c.GetType(), out var list) ? list : Array.Empty<BakerBase>())
                {
                    baker.Context = this;
                    baker.Current = go;
                    baker.Run(c);
                }
        }

        /// <summary>Dynamic objects get LocalTransform and LocalToWorld, renderable ones LocalToWorld; prefabs get the Prefab tag.</summary>
        void Finish()
        {
            var em = World.EntityManager;
            foreach (var (go, (e, flags)) in _map)
            {
                var t = go.transform;
                var lt = LocalTransform.FromPositionRotationScale(t.position, t.rotation, t.lossyScale.x);
                if ((flags & (TransformUsageFlags.Dynamic | TransformUsageFlags.WorldSpace)) != 0) em.AddComponentData(e, lt);
                if (flags != TransformUsageFlags.None) em.AddComponentData(e, new LocalToWorld { Value = lt.ToMatrix() });
                if (!_scene.Contains(go)) em.AddComponent<Prefab>(e);
            }
        }
    }
}
