/*
 * A pooled label stays idle until Play stores its config, pool, prefab key and camera, sets the
 * rounded damage text, and derives a base scale and color from normalized damage. LateUpdate then
 * animates each frame using elapsed time over the config lifetime. Once that ratio reaches 1, the
 * label releases itself to the pool under the prefab it came from, and OnRelease stops further
 * updates.
 */
using TorneMex.Core.Pooling;
using TMPro;
using UnityEngine;

namespace TorneMex.Game.Damage
{
    /// <summary>
    /// Pooled world-space damage label: rises, fades, scales, billboards toward the camera.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    public sealed class DamageNumber : MonoBehaviour, IPoolable
    {
        private TextMeshPro _text;
        private DamageNumberConfigSO _config;
        private IPrefabPool _pool;
        private GameObject _prefab;
        private Camera _camera;
        private Color _baseColor;
        private Vector3 _baseScale;
        private float _elapsed;
        private bool _playing;

        private void Awake()
        {
            _text = GetComponent<TextMeshPro>();
        }

        /// <summary>
        /// Intentionally empty: all per-use setup happens in Play, which must follow acquisition.
        /// </summary>
        public void OnAcquire()
        {
        }

        /// <summary>
        /// Clearing the flag stops LateUpdate from moving or releasing a label that is back in the
        /// pool.
        /// </summary>
        public void OnRelease()
        {
            _playing = false;
        }

        public void Play(
            float damage,
            DamageNumberConfigSO config,
            IPrefabPool pool,
            GameObject prefab,
            Camera camera)
        {
            _config = config;
            _pool = pool;
            _prefab = prefab;
            _camera = camera;
            _elapsed = 0f;
            _playing = true;

            // The font is built only when the text has none, so a label reused from the pool keeps
            // its font.
            if (_text.font == null)
            {
                _text.font = config.GetOrBuildFontAsset();
            }

            // Damage is rounded before display, e.g. 12.6 shows as 13 and 12.4 as 12.
            _text.SetText("{0}", Mathf.RoundToInt(damage));

            float norm = config.NormalizedDamage(damage);
            // Mathf.Lerp clamps norm to 0..1, keeping scale between MinScale and MaxScale; e.g.
            // norm 0.5 with 0.5 and 1.5 gives 1.0.
            float scale = Mathf.Lerp(config.MinScale, config.MaxScale, norm);
            _baseScale = Vector3.one * scale;
            transform.localScale = _baseScale;

            _baseColor = config.ColorGradient.Evaluate(norm);
            _text.color = _baseColor;
        }

        private void LateUpdate()
        {
            if (!_playing)
            {
                return;
            }

            _elapsed += Time.deltaTime;
            // Progress through the animation; e.g. Lifetime 0.8 with 0.4 seconds elapsed gives t
            // of 0.5 for all curve lookups.
            float t = _elapsed / _config.Lifetime;
            if (t >= 1f)
            {
                // Returns itself using the prefab key captured in Play, then exits so no animation
                // runs on a released object.
                _pool.Release(_prefab, gameObject);
                return;
            }

            transform.position += Vector3.up * (_config.FloatSpeed * Time.deltaTime);

            float scaleMul = _config.ScaleOverLifetime.Evaluate(t);
            transform.localScale = _baseScale * scaleMul;

            Color c = _baseColor;
            // Fading multiplies the gradient's own alpha, so a partly transparent gradient color
            // stays proportionally fainter.
            c.a = _baseColor.a * _config.AlphaOverLifetime.Evaluate(t);
            _text.color = c;

            // Pointing forward from the camera to the label turns the text's readable side toward
            // the camera.
            Vector3 forward = transform.position - _camera.transform.position;
            // Skips rotation when the label sits on the camera position, where LookRotation would
            // get a zero vector.
            if (forward.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
            }
        }
    }
}
