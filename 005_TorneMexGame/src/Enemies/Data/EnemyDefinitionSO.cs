using UnityEngine;

namespace TorneMex.Game.Enemies.Data
{
    /// <summary>
    /// One enemy type: its id, the companion shown for it, its stats and the XP it drops.
    /// </summary>
    public sealed class EnemyDefinitionSO : ScriptableObject
    {
        [SerializeField] private string _enemyId = "";
        [SerializeField] private GameObject _companionPrefab;
        [SerializeField] private EnemyStatsSO _stats;
        [SerializeField] private int _xpReward;

        public string EnemyId => _enemyId;
        public GameObject CompanionPrefab => _companionPrefab;
        public EnemyStatsSO Stats => _stats;
        public int XpReward => _xpReward;
    }
}
