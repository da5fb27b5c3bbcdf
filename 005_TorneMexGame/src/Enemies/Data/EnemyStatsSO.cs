/*
 * Holds one enemy type's combat, movement and separation numbers as serialized fields behind
 * read-only getters. GameScene fills them by reflection: GruntStats has 30 health, speed 2,
 * contact damage 4, attack range 1.5 and separation radius 0.8.
 */
using UnityEngine;

namespace TorneMex.Game.Enemies.Data
{
    /// <summary>
    /// Combat, movement and separation values baked onto an enemy entity.
    /// </summary>
    public sealed class EnemyStatsSO : ScriptableObject
    {
        [SerializeField] private float _contactDamage;
        [SerializeField] private float _attackRange;
        [SerializeField] private float _attackCooldown;
        [SerializeField] private float _maxHealth;
        [SerializeField] private float _moveSpeed;
        [SerializeField] private float _separationRadius;
        [SerializeField] private float _separationWeight;
        [SerializeField] private bool _separationEnabled;

        /// <summary>
        /// There are no setters, so these values change only through serialization or reflection
        /// such as GameScene.Set.
        /// </summary>
        public float ContactDamage => _contactDamage;
        public float AttackRange => _attackRange;
        public float AttackCooldown => _attackCooldown;
        public float MaxHealth => _maxHealth;
        public float MoveSpeed => _moveSpeed;
        public float SeparationRadius => _separationRadius;
        public float SeparationWeight => _separationWeight;
        public bool SeparationEnabled => _separationEnabled;
    }
}
