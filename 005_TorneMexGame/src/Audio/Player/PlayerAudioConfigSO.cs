using UnityEngine;
using FMODUnity;

namespace TorneMex.Game.Audio.Player
{
    /// <summary>
    /// Player audio configuration ScriptableObject.
    /// Contains FMOD event references for hurt and death sounds.
    /// </summary>
    [CreateAssetMenu(menuName = "DMH/Player/Player Audio Config", fileName = "PlayerAudioConfig")]
    public sealed class PlayerAudioConfigSO : ScriptableObject
    {
        /// <summary>
        /// Both events are played as 2D one-shots, with no position.
        /// </summary>
        [Header("Player — 2D one-shots")]
        [SerializeField] private EventReference _hurt;
        [SerializeField] private EventReference _dead;

        public EventReference Hurt => _hurt;
        public EventReference Dead => _dead;
    }
}
