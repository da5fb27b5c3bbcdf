/*
 * Turns an EffectBlob into command buffer writes on a target: each status bit set in the blob
 * records a tag enable, a state overwrite or a buffer append. Two public Apply overloads wrap a
 * parallel or a main-thread command buffer in a small writer struct and pass it to one shared
 * generic routine, so both paths record the same commands. Nothing touches the target directly;
 * the commands take effect only when the caller's buffer plays back.
 */
using Unity.Entities;
using Unity.Mathematics;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Components.Health;

namespace TorneMex.ECS.Systems.Effects.Utils
{
    /// <summary>
    /// Abstracts <see cref="EntityCommandBuffer.ParallelWriter"/> (job context)
    /// and <see cref="EntityCommandBuffer"/> (main thread) behind a common interface
    /// so <see cref="StatusUtility.ApplyCore"/> can target either without allocation.
    /// </summary>
    public interface IStatusWriter
    {
        /// <summary>
        /// Records enabling or disabling of an enableable component, which must already exist on
        /// the entity at playback.
        /// </summary>
        void SetEnabled<T>(Entity entity, bool value)
            where T : unmanaged, IComponentData, IEnableableComponent;

        /// <summary>
        /// Records an overwrite of the entity's whole component value.
        /// </summary>
        void SetComponent<T>(Entity entity, T component)
            where T : unmanaged, IComponentData;

        /// <summary>
        /// Records appending one element to the entity's dynamic buffer, leaving existing elements
        /// in place.
        /// </summary>
        void AppendToBuffer<T>(Entity entity, T element)
            where T : unmanaged, IBufferElementData;
    }

    public struct ParallelStatusWriter : IStatusWriter
    {
        private EntityCommandBuffer.ParallelWriter _ecb;
        /// <summary>
        /// Attached to every command so the parallel buffer can play back commands from different
        /// threads in a deterministic order.
        /// </summary>
        private readonly int _sortKey;
        public ParallelStatusWriter(ref EntityCommandBuffer.ParallelWriter ecb, int sortKey)
        { _ecb = ecb; _sortKey = sortKey; }
        public void SetEnabled<T>(Entity entity, bool value) where T : unmanaged, IComponentData, IEnableableComponent => _ecb.SetComponentEnabled<T>(_sortKey, entity, value);
        public void SetComponent<T>(Entity entity, T component) where T : unmanaged, IComponentData => _ecb.SetComponent(_sortKey, entity, component);
        public void AppendToBuffer<T>(Entity entity, T element) where T : unmanaged, IBufferElementData => _ecb.AppendToBuffer(_sortKey, entity, element);
    }

    public struct MainThreadStatusWriter : IStatusWriter
    {
        private EntityCommandBuffer _ecb;

        public MainThreadStatusWriter(ref EntityCommandBuffer ecb)
        { _ecb = ecb; }

        public void SetEnabled<T>(Entity entity, bool value) where T : unmanaged, IComponentData, IEnableableComponent => _ecb.SetComponentEnabled<T>(entity, value);
        public void SetComponent<T>(Entity entity, T component) where T : unmanaged, IComponentData => _ecb.SetComponent(entity, component);
        public void AppendToBuffer<T>(Entity entity, T element) where T : unmanaged, IBufferElementData => _ecb.AppendToBuffer(entity, element);
    }

    /// <summary>
    /// Static helper that applies an <see cref="EffectBlob"/> to a target entity.
    /// Uses the blob's selective application model — only flags set on the blob
    /// are written. Safe to call from both parallel jobs (via <see cref="ParallelStatusWriter"/>)
    /// and the main thread (via <see cref="MainThreadStatusWriter"/>).
    /// Source and target positions are needed by the Knockback flag to compute direction.
    /// </summary>
    public static class StatusUtility
    {
        /// <summary>
        /// The struct constraint makes each writer call resolve to the concrete writer type without
        /// boxing. Flags are checked independently, so one blob can both damage and burn; state
        /// components are overwritten, so reapplying a status refreshes its values rather than
        /// stacking.
        /// </summary>
        private static void ApplyCore<TWriter>(
            ref TWriter writer,
            Entity target,
            ref EffectBlob cfg,
            float3 targetPos,
            float3 sourcePos,
            float damageMultiplier)
            where TWriter : struct, IStatusWriter
        {
            if ((cfg.Statuses & StatusFlags.Damage) != 0)
            {
                // Damage is scaled by the multiplier, e.g. 10 damage at 1.5 queues 15.
                writer.AppendToBuffer(target, new PendingDamage { Amount = cfg.Damage * damageMultiplier });
            }

            if ((cfg.Statuses & StatusFlags.Burn) != 0)
            {
                writer.SetEnabled<BurningTag>(target, true);
                // TimeSinceLastTick restarts at zero, so after reapplication the first tick comes
                // one full TickInterval later in BurnDamageJob.
                writer.SetComponent(target, new BurnState
                {
                    DamagePerTick = cfg.BurnDamagePerTick,
                    TickInterval = cfg.BurnTickInterval,
                    RemainingDuration = cfg.BurnDuration,
                    TimeSinceLastTick = 0f
                });
            }

            if ((cfg.Statuses & StatusFlags.Heal) != 0)
            {
                // Healing is scaled by the same multiplier as damage.
                writer.AppendToBuffer(target, new PendingHeal { Amount = cfg.HealAmount * damageMultiplier });
            }

            if ((cfg.Statuses & StatusFlags.Slow) != 0)
            {
                writer.SetEnabled<SlowedTag>(target, true);
                writer.SetComponent(target, new SlowState
                {
                    SpeedMultiplier = cfg.SlowMultiplier,
                    RemainingDuration = cfg.SlowDuration
                });
            }

            if ((cfg.Statuses & StatusFlags.Oiled) != 0)
            {
                writer.SetEnabled<OiledTag>(target, true);
                writer.SetComponent(target, new OiledState
                {
                    RemainingDuration = cfg.OiledDuration
                });
            }

            if ((cfg.Statuses & StatusFlags.Electrified) != 0)
            {
                writer.SetEnabled<ElectrifiedTag>(target, true);
                writer.SetComponent(target, new ElectrifiedState
                {
                    RemainingDuration = cfg.ElectrifiedDuration
                });
            }

            if ((cfg.Statuses & StatusFlags.Knockback) != 0)
            {
                // The vertical offset is dropped so the push stays horizontal, e.g. source (0,5,0)
                // and target (3,0,4) give (3,0,4), normalized to (0.6,0,0.8).
                float3 delta = new float3(targetPos.x - sourcePos.x, 0f, targetPos.z - sourcePos.z);
                // If both positions share the same x and z, the zero-length delta falls back to
                // world +Z instead of an invalid direction.
                float3 dir = math.normalizesafe(delta, new float3(0f, 0f, 1f));

                writer.SetEnabled<KnockbackedTag>(target, true);
                // KnockbackJob reads Speed as distance per second, so KnockbackForce acts as a
                // constant velocity, not an impulse.
                writer.SetComponent(target, new KnockbackState
                {
                    Direction = dir,
                    Speed = cfg.KnockbackForce,
                    RemainingDuration = cfg.KnockbackDuration
                });
            }
        }

        /// <summary>
        /// Job-side entry point; every command it records carries sortKey.
        /// </summary>
        public static void Apply(
            ref EntityCommandBuffer.ParallelWriter ecb,
            int sortKey,
            Entity target,
            ref EffectBlob cfg,
            float3 targetPos,
            float3 sourcePos,
            float damageMultiplier = 1f)
        {
            var writer = new ParallelStatusWriter(ref ecb, sortKey);
            ApplyCore(ref writer, target, ref cfg, targetPos, sourcePos, damageMultiplier);
        }

        /// <summary>
        /// Main-thread entry point; commands are recorded in call order without a sort key.
        /// </summary>
        public static void Apply(
            ref EntityCommandBuffer ecb,
            Entity target,
            ref EffectBlob cfg,
            float3 targetPos,
            float3 sourcePos,
            float damageMultiplier = 1f)
        {
            var writer = new MainThreadStatusWriter(ref ecb);
            ApplyCore(ref writer, target, ref cfg, targetPos, sourcePos, damageMultiplier);
        }
    }
}
