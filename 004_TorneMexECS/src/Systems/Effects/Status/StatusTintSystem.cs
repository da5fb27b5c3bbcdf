/*
 * Recolors living enemies each frame according to their current status tags, after status ticking
 * has run. OnUpdate refreshes four read-only tag lookups and passes them with the tint config to a
 * parallel job. For each entity, the job picks one multiplier from the config and applies it to
 * the enemy's cached base color. If no tint config singleton exists, the update is skipped and
 * colors keep their last values.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Status;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Rendering;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(StatusTickSystem))]
    [BurstCompile]
    public partial struct StatusTintSystem : ISystem
    {
        /// <summary>
        /// Read-only lookups let the parallel job test enable state on the entity being processed
        /// without declaring these tags in the query.
        /// </summary>
        private ComponentLookup<BurningTag> _burning;
        private ComponentLookup<ElectrifiedTag> _electrified;
        private ComponentLookup<OiledTag> _oiled;
        private ComponentLookup<SlowedTag> _slowed;

        public void OnCreate(ref SystemState state)
        {
            _burning     = state.GetComponentLookup<BurningTag>(isReadOnly: true);
            _electrified = state.GetComponentLookup<ElectrifiedTag>(isReadOnly: true);
            _oiled       = state.GetComponentLookup<OiledTag>(isReadOnly: true);
            _slowed      = state.GetComponentLookup<SlowedTag>(isReadOnly: true);
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Returning here leaves the lookups un-updated, which is harmless because no job is
            // scheduled this frame.
            if (!SystemAPI.TryGetSingleton(out StatusTintConfig config))
                return;

            // Lookups created in OnCreate must be refreshed every update before use, or they
            // cannot be read after structural changes.
            _burning.Update(ref state);
            _electrified.Update(ref state);
            _oiled.Update(ref state);
            _slowed.Update(ref state);

            state.Dependency = new StatusTintJob { Config = config, Burning = _burning, Electrified = _electrified, Oiled = _oiled, Slowed = _slowed }.ScheduleParallel(state.Dependency);
        }
    }

    // Later assignment wins when stacked, so the highest-priority status is
    // listed last: Burning > Electrified > Oiled > Slowed.
    [WithAll(typeof(EnemyTag))]
    [WithDisabled(typeof(DeadTag))]
    [BurstCompile]
    internal partial struct StatusTintJob : IJobEntity
    {
        public StatusTintConfig Config;
        [ReadOnly] public ComponentLookup<BurningTag> Burning;
        [ReadOnly] public ComponentLookup<ElectrifiedTag> Electrified;
        [ReadOnly] public ComponentLookup<OiledTag> Oiled;
        [ReadOnly] public ComponentLookup<SlowedTag> Slowed;

        /// <summary>
        /// WithDisabled(DeadTag) limits the job to enemies whose DeadTag is present but disabled,
        /// so dead enemies keep whatever tint they last had.
        /// </summary>
        private void Execute(Entity entity, in EnemyBaseTintColor cachedBase, ref URPMaterialPropertyBaseColor color)
        {
            // With no status enabled, the enemy gets the plain Base multiplier, which resets a
            // tint once a status ends.
            var mul = Config.Base;

            // Slowed first, Burning last — highest priority current status wins.
            if (Slowed.IsComponentEnabled(entity)) mul = Config.Slowed;
            if (Oiled.IsComponentEnabled(entity)) mul = Config.Oiled;
            // For example, an enemy both Oiled and Electrified ends here with the Electrified
            // multiplier, unless Burning overrides it next.
            if (Electrified.IsComponentEnabled(entity)) mul = Config.Electrified;
            if (Burning.IsComponentEnabled(entity)) mul = Config.Burned;

            // The color is rebuilt from the cached base each frame, not from the current color, so
            // multipliers never compound across frames.
            color.Value = cachedBase.Value * mul;
        }
    }
}
