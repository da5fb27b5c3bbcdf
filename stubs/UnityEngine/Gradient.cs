// Stand-in for UnityEngine.Gradient: colour and alpha keys blended linearly.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Unity's property returns a copy and has a setter; here it is get-only, and writing into
        /// the returned array changes the keys Evaluate reads.
        /// </summary>
        public GradientColorKey[] colorKeys { get; } =
            { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; } =
            { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Sample(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, time);
            float a = Sample(alphaKeys.Length, i => alphaKeys[i].time, i => new Color(0, 0, 0, alphaKeys[i].alpha), time).a;
            return new Color(c.r, c.g, c.b, a);
        }

        private static Color Sample(int n, Func<int, float> t, Func<int, Color> v, float time)
        {
            if (n == 0) return Color.white;
            if (time <= t(0)) return v(0);
            for (int i = 1; i < n; i++)
            {
                if (time > t(i)) continue;
                float span = t(i) - t(i - 1);
                return Color.Lerp(v(i - 1), v(i), span > 0f ? (time - t(i - 1)) / span : 1f);
            }
            return v(n - 1);
        }
    }
}
