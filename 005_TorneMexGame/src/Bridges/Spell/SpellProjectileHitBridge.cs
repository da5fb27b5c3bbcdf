using FMODUnity;
using TorneMex.Core.Audio;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Systems.Effects.Delivery;
using UnityEngine;
using VContainer.Unity;

namespace TorneMex.Game.Bridges.Spell
{
    /// <summary>
    /// Plays each spell projectile hit's sound where it hit.
    /// </summary>
    public sealed class SpellProjectileHitBridge : MonoBehaviour, IStartable
    {
        // An entry point, so the scope's start creates this bridge; nothing else resolves it.
        void IStartable.Start()
        {
        }

        private void Update()
        {
            while (SpellHitAudioStream.TryDequeue(out SpellProjectileHitEvent ev))
            {
                FmodAudio.PlayAt(new EventReference { Guid = ev.HitSfxGuid }, ev.Position, "SpellProjectileHit");
            }
        }
    }
}
