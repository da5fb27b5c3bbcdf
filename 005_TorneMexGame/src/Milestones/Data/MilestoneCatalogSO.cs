/*
 * An empty asset type; GameScene hands the scope one named Milestones.
 */
using UnityEngine;

namespace TorneMex.Game.Milestones.Data
{
    public sealed class MilestoneCatalogSO : ScriptableObject
    {
    }
}
