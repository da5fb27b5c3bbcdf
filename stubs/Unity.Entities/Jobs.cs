// Stand-in for Unity.Entities (Unity's ECS): IJobEntity (Schedule/ScheduleParallel read the job's Execute parameters
// and query attributes, as Unity's source generator does) and IJobChunk over chunks of up to 128 entities with enabled masks.
// Jobs run at once, in entity order, and hand back a completed handle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Burst.Intrinsics;
using Unity.Collections;
using Unity.Jobs;

namespace Unity.Entities
{
    public interface IJobEntity { }

    public interface IJobChunk
    {
        void Execute(in ArchetypeChunk chunk, int unfilteredChunkIndex, bool useEnabledMask, in v128 chunkEnabledMask);
    }

    public static class JobEntityExtensions
    {
        sealed class Plan
        {
            public MethodInfo Execute;
            public Type[] Types;
            public bool[] ChunkIndex; // [ChunkIndexInQuery] int parameters
            public bool[] WriteBack; // ref (not in) unmanaged components, copied back after Execute
            public QueryDesc Desc = new();
        }

        static readonly ConcurrentDictionary<Type, Plan> Plans = new();
        internal const int ChunkCapacity = 128;

        static Plan Build(Type job)
        {
            var p = new Plan { Execute = job.GetMethod("Execute", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) ?? throw new InvalidOperationException($"{job.Name} has no Execute method.") };
            var ps = p.Execute.GetParameters();
            p.Types = ps.Select(x => x.ParameterType.IsByRef ? x.ParameterType.GetElementType() : x.ParameterType).ToArray();
            p.ChunkIndex = ps.Select(x => x.IsDefined(typeof(ChunkIndexInQueryAttribute))).ToArray();
            p.WriteBack = ps.Select((x, i) => x.ParameterType.IsByRef && !x.IsIn && p.Types[i].IsValueType && typeof(IComponentData).IsAssignableFrom(p.Types[i])).ToArray();
            var named = new HashSet<Type>();
            foreach (var a in job.GetCustomAttributes<JobQueryAttribute>())
            {
                named.UnionWith(a.Types);
                (a is WithDisabledAttribute ? p.Desc.Disabled : p.Desc.All).AddRange(a.Types);
            }
            foreach (var t in p.Types.Where((t, i) => !p.ChunkIndex[i] && !named.Contains(t.IsGenericType ? t.GetGenericArguments()[0] : t)))
                Access.Require(p.Desc, t);
            return p;
        }

        static JobHandle RunJob(object job, JobHandle dependsOn)
        {
            dependsOn.Complete();
            var plan = Plans.GetOrAdd(job.GetType(), Build);
            var world = SystemState.Current.World;
            var entities = world.Store.Match(plan.Desc);
            var args = new object[plan.Types.Length];
            for (int n = 0; n < entities.Count; n++)
            {
                var e = entities[n];
                for (int i = 0; i < args.Length; i++)
                    args[i] = plan.ChunkIndex[i] ? n / ChunkCapacity : Access.Make(world, e, plan.Types[i]);
                try { plan.Execute.Invoke(job, args); }
                catch (TargetInvocationException x) { throw x.InnerException ?? x; }
                for (int i = 0; i < args.Length; i++)
                    if (plan.WriteBack[i]) world.Store.Get(e, plan.Types[i]).Set(args[i]);
            }
            return default;
        }

        public static JobHandle Schedule<T>(this T job, JobHandle dependsOn = default) where T : struct, IJobEntity => RunJob(job, dependsOn);
        public static JobHandle ScheduleParallel<T>(this T job, JobHandle dependsOn = default) where T : struct, IJobEntity => RunJob(job, dependsOn);
    }

    public static class JobChunkExtensions
    {
        internal static ulong Bits(int n) => n <= 0 ? 0 : n >= 64 ? ulong.MaxValue : (1UL << n) - 1;

        /// <summary>Hands the query's entities over in chunks of up to 128, each with its enabled mask.</summary>
        public static JobHandle ScheduleParallel<T>(this T job, EntityQuery query, JobHandle dependsOn = default) where T : struct, IJobChunk
        {
            dependsOn.Complete();
            var all = query.Entities();
            for (int c = 0, start = 0; start < all.Count; c++, start += JobEntityExtensions.ChunkCapacity)
            {
                var chunk = new ArchetypeChunk(query.World, all.GetRange(start, Math.Min(JobEntityExtensions.ChunkCapacity, all.Count - start)));
                var mask = new v128(Bits(chunk.Count), Bits(chunk.Count - 64));
                // useEnabledMask is always true and the mask has one bit set for each entity in
                // the chunk. Unity passes false when every entity in the chunk is enabled.
                job.Execute(in chunk, c, true, in mask);
                chunk.WriteBack();
            }
            return default;
        }
    }

    public struct ComponentTypeHandle<T> where T : struct, IComponentData
    {
        internal readonly bool IsReadOnly;
        internal ComponentTypeHandle(bool isReadOnly) { IsReadOnly = isReadOnly; }
        /// <summary>Handles here hold no per-frame state, so there is nothing to refresh.</summary>
        public void Update(ref SystemState state) { }
    }

    public readonly struct ArchetypeChunk
    {
        readonly World _world;
        readonly List<Entity> _entities;
        readonly List<Action> _writeBack;
        internal ArchetypeChunk(World world, List<Entity> entities) { _world = world; _entities = entities; _writeBack = new List<Action>(); }
        public int Count => _entities.Count;

        /// <summary>A copy of the chunk's components; writes reach the entities when the job's Execute returns.</summary>
        public NativeArray<T> GetNativeArray<T>(ref ComponentTypeHandle<T> handle) where T : struct, IComponentData
        {
            var slots = Slots(typeof(T));
            var items = slots.Select(s => (T)s.Value).ToArray();
            if (!handle.IsReadOnly) _writeBack.Add(() => { for (int i = 0; i < slots.Length; i++) slots[i].Set(items[i]); });
            return NativeArray<T>.View(items, 0, items.Length);
        }

        public EnabledMask GetEnabledMask<T>(ref ComponentTypeHandle<T> handle) where T : struct, IComponentData
            => new(Slots(typeof(T)));

        Slot[] Slots(Type t)
        {
            var store = _world.Store;
            return _entities.Select(e => store.Get(e, t)).ToArray();
        }

        internal void WriteBack() { foreach (var w in _writeBack) w(); }
    }

    public readonly struct EnabledMask
    {
        readonly Slot[] _slots;
        internal EnabledMask(Slot[] slots) { _slots = slots; }
        public bool this[int entityIndexInChunk] { set => _slots[entityIndexInChunk].Enabled = value; }
    }

    public struct ChunkEntityEnumerator
    {
        readonly ulong _lo, _hi;
        readonly int _count;
        int _next;

        public ChunkEntityEnumerator(bool useEnabledMask, v128 chunkEnabledMask, int chunkEntityCount)
        {
            _count = chunkEntityCount;
            _next = 0;
            _lo = useEnabledMask ? chunkEnabledMask.ULong0 : JobChunkExtensions.Bits(chunkEntityCount);
            _hi = useEnabledMask ? chunkEnabledMask.ULong1 : JobChunkExtensions.Bits(chunkEntityCount - 64);
        }

        public bool NextEntityIndex(out int nextIndex)
        {
            while (_next < _count)
            {
                int i = _next++;
                if (((i < 64 ? _lo >> i : _hi >> (i - 64)) & 1) != 0) { nextIndex = i; return true; }
            }
            nextIndex = -1;
            return false;
        }
    }
}
