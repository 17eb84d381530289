// Stand-in for Unity's Gradient, GradientColorKey, GradientAlphaKey and GradientMode: colour and alpha keys evaluated over 0..1.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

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
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        GradientMode m_Mode = GradientMode.Blend;

        public GradientMode mode { get { return m_Mode; } set { m_Mode = value; } }

        // Copies of the keys, sorted by time; setting them copies and sorts too.
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                GradientColorKey[] k = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
                Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
                m_ColorKeys = k;
            }
        }
        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                GradientAlphaKey[] k = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
                Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
                m_AlphaKeys = k;
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = Segment(n, time, j => m_ColorKeys[j].time, out float t);
                c = i + 1 < n ? Color.LerpUnclamped(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, t) : m_ColorKeys[i].color;
            }
            n = m_AlphaKeys.Length;
            float a = 1f;
            if (n > 0)
            {
                int i = Segment(n, time, j => m_AlphaKeys[j].time, out float t);
                a = i + 1 < n ? Mathf.LerpUnclamped(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, t) : m_AlphaKeys[i].alpha;
            }
            c.a = a;
            return c;
        }

        // The key (and blend towards the next) to use at a time: before the first key or after the last, that key;
        // in Fixed mode, the first key at or after the time.
        int Segment(int n, float time, Func<int, float> keyTime, out float t)
        {
            t = 0f;
            if (time <= keyTime(0)) return 0;
            if (time >= keyTime(n - 1)) return n - 1;
            int i = 0;
            while (i < n - 2 && time >= keyTime(i + 1)) i++;
            if (m_Mode == GradientMode.Fixed)
            {
                return time <= keyTime(i) ? i : i + 1;
            }
            float span = keyTime(i + 1) - keyTime(i);
            t = span > 0f ? (time - keyTime(i)) / span : 1f;
            return i;
        }
    }
}
