// Small working replacement for DOTween (DG.Tweening): float tweens advanced by TweenRunner.Tick once per
// frame (FrameRunner), with DOTween's default OutQuad ease, game or unscaled time, and completion callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal float elapsed;
        internal bool done;

        internal float duration;

        // Moves the tween on by dt seconds; at the end it completes and leaves the runner.
        internal void Advance(float dt)
        {
            if (done) return;
            elapsed += dt;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            Apply(1f - (1f - t) * (1f - t)); // OutQuad
            if (t < 1f) return;
            done = true;
            TweenRunner.Remove(this);
            onComplete?.Invoke();
        }

        internal abstract void Apply(float easedT);
    }

    public class Tweener : Tween
    {
        private readonly DOGetter<float> m_Getter;
        private readonly DOSetter<float> m_Setter;
        private readonly float m_End;
        private float m_Start;
        private bool m_Started;

        internal Tweener(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_End = endValue;
            this.duration = duration;
        }

        // The start value is read when the tween first runs, as DOTween does.
        internal override void Apply(float easedT)
        {
            if (!m_Started) { m_Started = true; m_Start = m_Getter(); }
            m_Setter(m_Start + (m_End - m_Start) * easedT);
        }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new Tweener(getter, setter, endValue, duration);
            TweenRunner.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions
    {
        // true: the tween runs on unscaled time (ignores Time.timeScale).
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    // Stand-in API: the frame runner ticks every live tween once per frame.
    public static class TweenRunner
    {
        private static readonly List<Tween> s_Tweens = new();

        internal static void Add(Tween t) => s_Tweens.Add(t);
        internal static void Remove(Tween t) => s_Tweens.Remove(t);


        public static void Tick()
        {
            foreach (Tween t in s_Tweens.ToArray())
                t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public static void Reset() => s_Tweens.Clear();
    }
}
