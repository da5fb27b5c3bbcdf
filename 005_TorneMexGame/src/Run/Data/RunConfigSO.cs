/*
 * An empty asset type; GameScene hands the scope one named Run.
 */
using UnityEngine;

namespace TorneMex.Game.Run.Data
{
    public sealed class RunConfigSO : ScriptableObject
    {
    }
}
