using UnityEngine;

namespace TorneMex.Game.SlowMo
{
    /// <summary>
    /// The time scale applied while slow motion is held.
    /// </summary>
    public sealed class SlowMoConfigSO : ScriptableObject
    {
        [SerializeField] private float _timeScale = 0.5f;

        public float TimeScale => _timeScale;
    }
}
