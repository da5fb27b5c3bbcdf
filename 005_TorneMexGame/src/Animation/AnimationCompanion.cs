/*
 * Drives one pooled animated GameObject that mirrors an entity through the animator's Speed01
 * parameter and a colour multiplier over its renderers' _BaseColor. Awake caches the qualifying
 * renderers and their prefab colours once. OnAcquire resets the animator, the scale and the tint
 * on each reuse. After that, ApplyTint writes through per-renderer property blocks only when the
 * tint changes.
 */
using System.Collections.Generic;
using TorneMex.Core.Pooling;
using UnityEngine;

namespace TorneMex.Game.Animation
{
    public sealed class AnimationCompanion : MonoBehaviour, IPoolable
    {
        private static readonly int Speed01Hash = Animator.StringToHash("Speed01");
        private static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
        private static readonly Color NeutralTint = Color.white;

        [SerializeField] private Animator _animator;

        // Tint reaches every renderer carrying a _BaseColor property anywhere in the instance
        // hierarchy. _tintBaseColors holds each renderer's prefab _BaseColor (resolved via
        // sharedMaterial, never written), keeping ApplyTint against the prefab value rather
        // than the previous tinted state.
        private readonly List<Renderer> _tintRenderers = new();
        private MaterialPropertyBlock _mpb;
        private Color[] _tintBaseColors = System.Array.Empty<Color>();
        private Color _currentTint = NeutralTint;

        public Transform Transform => transform;

        private void Awake()
        {
            // The animator stops updating entirely while none of its renderers are visible.
            _animator.cullingMode = AnimatorCullingMode.CullCompletely;
            _mpb = new MaterialPropertyBlock();
            CacheTintRenderers();
        }

        public void OnAcquire()
        {
            _animator.Rebind();
            transform.localScale = Vector3.one;
            // WriteTint is called directly so the renderers are reset even when _currentTint
            // already equals white.
            WriteTint(NeutralTint);
        }

        public void OnRelease()
        {
        }

        public void SetSpeed01(float value)
        {
            _animator.SetFloat(Speed01Hash, value);
        }

        public void ApplyTint(Color multiplier)
        {
            // AnimationBridge calls this every LateUpdate, so an unchanged tint skips the
            // property-block writes.
            if (multiplier == _currentTint)
            {
                return;
            }

            WriteTint(multiplier);
        }

        private void WriteTint(Color multiplier)
        {
            _currentTint = multiplier;
            Color linearMultiplier = multiplier.linear;
            for (int i = 0; i < _tintRenderers.Count; i++)
            {
                Renderer renderer = _tintRenderers[i];
                // The existing block is read first so that other properties already set on the
                // renderer are kept.
                renderer.GetPropertyBlock(_mpb);
                // Both factors are linear, and a white multiplier leaves the prefab colour
                // unchanged.
                Color tinted = _tintBaseColors[i] * linearMultiplier;
                _mpb.SetVector(BaseColorId, new Vector4(tinted.r, tinted.g, tinted.b, tinted.a));
                renderer.SetPropertyBlock(_mpb);
            }
        }

        private void CacheTintRenderers()
        {
            GetComponentsInChildren(true, _tintRenderers);
            // Iterates backwards so that RemoveAt does not shift entries that have not yet been
            // checked.
            for (int i = _tintRenderers.Count - 1; i >= 0; i--)
            {
                Material sharedMaterial = _tintRenderers[i].sharedMaterial;
                if (sharedMaterial == null || !sharedMaterial.HasProperty(BaseColorId))
                {
                    _tintRenderers.RemoveAt(i);
                }
            }

            // Indices match _tintRenderers, and WriteTint pairs them by position.
            _tintBaseColors = new Color[_tintRenderers.Count];
            for (int i = 0; i < _tintRenderers.Count; i++)
            {
                _tintBaseColors[i] = _tintRenderers[i].sharedMaterial.GetColor(BaseColorId).linear;
            }
        }
    }
}
