/*
 * Content asset naming an achievement, exposing a display name and a save key that
 * ISaveIdentifiable reads through SaveId.
 */
using TorneMex.Core.Save;
using UnityEngine;

namespace TorneMex.Core.Progression.Achievements
{
    [CreateAssetMenu(fileName = "Achievement", menuName = "DMH/Progression/Achievement")]
    public sealed class AchievementSO : ScriptableObject, ISaveIdentifiable
    {
        /// <summary>
        /// Left empty, the key becomes the asset's name, so renaming such an asset changes its
        /// saved key.
        /// </summary>
        [SerializeField]
        [Tooltip("Stable save key. Used by AchievementsModule. Falls back to asset name when empty.")]
        private string _achievementId = "";
        [field: SerializeField] public string DisplayName { get; private set; } = "";

        /// <summary>Stable content id persisted in saves. Defaults to asset name.</summary>
        public string AchievementId => string.IsNullOrEmpty(_achievementId) ? name : _achievementId;

        public string SaveId => AchievementId;
    }
}
