/*
 * Content asset naming a playable character, exposing a display name and a save key that
 * ISaveIdentifiable reads through SaveId.
 */
using TorneMex.Core.Save;
using UnityEngine;

namespace TorneMex.Core.Progression.Characters
{
    [CreateAssetMenu(fileName = "Character", menuName = "DMH/Progression/Character")]
    public sealed class CharacterSO : ScriptableObject, ISaveIdentifiable
    {
        /// <summary>
        /// Left empty, the key becomes the asset's name, so renaming such an asset changes its
        /// saved key.
        /// </summary>
        [SerializeField]
        [Tooltip("Stable save key. Used by UnlocksModule + telemetry. Falls back to asset name when empty.")]
        private string _characterId = "";
        [field: SerializeField] public string DisplayName { get; private set; } = "";

        /// <summary>Stable content id persisted in saves. Defaults to asset name.</summary>
        public string CharacterId => string.IsNullOrEmpty(_characterId) ? name : _characterId;

        public string SaveId => CharacterId;
    }
}
