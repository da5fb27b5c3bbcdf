/*
 * Hands out animation companions by enemy id and takes them back under that same id.
 */
using UnityEngine;

namespace TorneMex.Game.Animation
{
    public interface IAnimationCompanionFactory
    {
        AnimationCompanion Acquire(string enemyId, Vector3 position);
        void Release(string enemyId, AnimationCompanion companion);
    }
}
