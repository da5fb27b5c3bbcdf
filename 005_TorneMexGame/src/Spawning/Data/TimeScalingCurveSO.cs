using UnityEngine;

namespace TorneMex.Game.Spawning.Data
{
    /// <summary>
    /// Scaling over run time: each curve maps elapsed seconds to its multiplier.
    /// </summary>
    public sealed class TimeScalingCurveSO : ScriptableObject
    {
        [SerializeField] private AnimationCurve _health;
        [SerializeField] private AnimationCurve _speed;
        [SerializeField] private AnimationCurve _damage;

        public ScalingParams Evaluate(float elapsedTime)
        {
            return new ScalingParams(_health.Evaluate(elapsedTime), _speed.Evaluate(elapsedTime), _damage.Evaluate(elapsedTime));
        }
    }
}
