/*
 * ScriptableObject of serialized settings, read through getters. _minDamage and _maxDamage have no
 * getters and are used only by NormalizedDamage. The two font fields are used only by
 * GetOrBuildFontAsset, which can fill _fontAsset at run time.
 */
using TMPro;
using UnityEngine;

namespace TorneMex.Game.Damage
{
    /// <summary>
    /// Look and motion of the damage numbers; damage between MinDamage and MaxDamage maps to 0..1
    /// for size and colour.
    /// </summary>
    public sealed class DamageNumberConfigSO : ScriptableObject
    {
        [SerializeField] private GameObject _numberPrefab;
        [SerializeField] private TMP_FontAsset _fontAsset;
        [SerializeField] private Font _sourceFont;
        /// <summary>
        /// These initial values apply only to newly created assets; values saved in an asset
        /// override them.
        /// </summary>
        [SerializeField] private float _jitterRadius = 0.5f;
        [SerializeField] private float _spawnHeight = 1f;
        [SerializeField] private float _minDamage;
        [SerializeField] private float _maxDamage = 100f;
        [SerializeField] private float _minScale = 0.5f;
        [SerializeField] private float _maxScale = 1.5f;
        [SerializeField] private Gradient _colorGradient;
        [SerializeField] private float _lifetime = 1f;
        [SerializeField] private float _floatSpeed = 1f;
        [SerializeField] private AnimationCurve _scaleOverLifetime;
        [SerializeField] private AnimationCurve _alphaOverLifetime;

        public GameObject NumberPrefab => _numberPrefab;
        public float JitterRadius => _jitterRadius;
        public float SpawnHeight => _spawnHeight;
        public float MinScale => _minScale;
        public float MaxScale => _maxScale;
        public Gradient ColorGradient => _colorGradient;
        public float Lifetime => _lifetime;
        public float FloatSpeed => _floatSpeed;
        public AnimationCurve ScaleOverLifetime => _scaleOverLifetime;
        public AnimationCurve AlphaOverLifetime => _alphaOverLifetime;

        /// <summary>
        /// The assigned font asset, else one built once from the source font.
        /// </summary>
        public TMP_FontAsset GetOrBuildFontAsset()
        {
            // Builds a font asset only when none is assigned and a source font exists. The result
            // is kept in _fontAsset, so later calls return it without rebuilding. With neither
            // font set, the method returns null.
            if (_fontAsset == null && _sourceFont != null)
            {
                _fontAsset = TMP_FontAsset.CreateFontAsset(_sourceFont);
            }

            return _fontAsset;
        }

        public float NormalizedDamage(float damage)
        {
            // With the defaults of 0 and 100, damage 25 gives 0.25, damage 150 clamps to 1, and
            // any negative damage clamps to 0.
            return Mathf.Clamp01((damage - _minDamage) / (_maxDamage - _minDamage));
        }
    }
}
