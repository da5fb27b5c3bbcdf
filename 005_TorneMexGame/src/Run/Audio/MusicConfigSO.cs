/*
 * An empty asset type, passed to the scope as its music config.
 */
using UnityEngine;

namespace TorneMex.Game.Run.Audio
{
    public sealed class MusicConfigSO : ScriptableObject
    {
    }
}
