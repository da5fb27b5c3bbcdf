using TorneMex.Core.Save;
using UnityEngine;

namespace TorneMex.Game.Milestones.Data
{
    public sealed class MilestoneSO : ScriptableObject, ISaveIdentifiable
    {
        [SerializeField]
        [Tooltip("Stable save key. Falls back to asset name when empty.")]
        private string _milestoneId = "";

        /// <summary>Stable content id persisted in saves. Defaults to asset name.</summary>
        public string SaveId => string.IsNullOrEmpty(_milestoneId) ? name : _milestoneId;
    }
}
