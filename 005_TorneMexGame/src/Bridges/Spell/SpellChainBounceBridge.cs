using FMODUnity;
using TorneMex.Core.Audio;
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Systems.Effects.Delivery;
using UnityEngine;
using VContainer.Unity;

namespace TorneMex.Game.Bridges.Spell
{
    /// <summary>
    /// Plays each chain bounce's sound where the bounce landed.
    /// </summary>
    public sealed class SpellChainBounceBridge : MonoBehaviour, IStartable
    {
        // An entry point, so the scope's start creates this bridge; nothing else resolves it.
        void IStartable.Start()
        {
        }

        private void Update()
        {
            while (ChainAudioStream.TryDequeue(out ChainBounceEvent ev))
            {
                FmodAudio.PlayAt(new EventReference { Guid = ev.SfxGuid }, ev.WorldPos, "ChainBounce");
            }
        }
    }
}
