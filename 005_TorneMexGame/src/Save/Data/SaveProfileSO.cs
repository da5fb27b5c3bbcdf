/*
 * ScriptableObject wrapping one SaveProfileData. Data returns the live instance, and ReplaceData
 * swaps it wholesale, rejecting null so Data stays non-null.
 */
using UnityEngine;

namespace TorneMex.Game.Save.Data
{
    [CreateAssetMenu(fileName = "SaveProfile", menuName = "DMH/Save/Profile")]
    public sealed class SaveProfileSO : ScriptableObject
    {
        [SerializeField] private SaveProfileData _data = new();

        public SaveProfileData Data => _data;

        public void ReplaceData(SaveProfileData data)
        {
            _data = data ?? throw new System.ArgumentNullException(nameof(data));
        }
    }
}
