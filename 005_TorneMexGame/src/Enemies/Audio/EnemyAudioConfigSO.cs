/*
 * An empty asset type with no fields; GameScene hands one to the scope as its enemy audio config.
 */
using UnityEngine;

namespace TorneMex.Game.Enemies.Audio
{
    public sealed class EnemyAudioConfigSO : ScriptableObject
    {
    }
}
