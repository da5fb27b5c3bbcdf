using Unity.Entities;
using UnityEngine;
using UnityEngine.Scripting;

namespace TorneMex.ECS.Systems
{
    /// <summary>
    /// Processes raw device input into player state (drain buffers, intent, etc.).
    /// Must run before EnemySystemGroup so cached player data is fresh for
    /// enemy targeting and movement.
    /// </summary>
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    public class ECSInputSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// The Preserve attribute keeps this parameterless constructor from being stripped, since
        /// the world creates groups by reflection.
        /// </summary>
        [Preserve]
        public ECSInputSystemGroup() { }
    }

    /// <summary>
    /// Run enemy logic (targeting + movement) after input has updated player data.
    /// </summary>
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(ECSInputSystemGroup))]
    public class EnemySystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Enemy systems placed here see the player data written by the input group earlier in the
        /// same frame.
        /// </summary>
        [Preserve]
        public EnemySystemGroup() { }
    }

    /// <summary>
    /// Run combat logic (projectile movement, lifetime, collision, damage application)
    /// after enemies are finalized for this frame.
    /// </summary>
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(EnemySystemGroup))]
    public class CombatSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Combat runs on enemy positions that are final for this frame.
        /// </summary>
        [Preserve]
        public CombatSystemGroup() { }
    }

    /// <summary>
    /// Drains damage buffers every frame.
    /// Runs after CombatSystemGroup so same-frame projectile collision events are available.
    /// </summary>
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(CombatSystemGroup))]
    public class DamageBufferDrainSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Draining after combat means collision damage queued this frame is applied in the same
        /// frame.
        /// </summary>
        [Preserve]
        public DamageBufferDrainSystemGroup() { }
    }

    /// <summary>
    /// Run XP/pickup systems after damage drain so this-frame enemy despawns exist,
    /// but before end-of-frame command buffer playback.
    /// </summary>
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(DamageBufferDrainSystemGroup))]
    public class XpSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Orb logic sees enemy despawns from this frame's damage drain.
        /// </summary>
        [Preserve]
        public XpSystemGroup() { }
    }
}
