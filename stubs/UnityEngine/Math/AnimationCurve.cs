// Stand-in for Unity's AnimationCurve, Keyframe and WrapMode: keyframed curves evaluated by cubic Hermite interpolation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1,
    }

    /// <summary>
    /// Stores only time, value and the two tangents; Unity's Keyframe also has weights and a
    /// weighted mode, which this stub neither keeps nor uses in Evaluate.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys = new Keyframe[0];
        WrapMode m_PreWrapMode = WrapMode.ClampForever;
        WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // A copy of the keys, sorted by time; setting them copies and sorts too.
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                SortByTime(k);
                m_Keys = k;
            }
        }
        public int length { get { return m_Keys.Length; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }

        static void SortByTime(Keyframe[] k)
        {
            // Insertion sort: stable, and key arrays are short.
            for (int i = 1; i < k.Length; i++)
            {
                Keyframe cur = k[i];
                int j = i - 1;
                while (j >= 0 && k[j].time > cur.time) { k[j + 1] = k[j]; j--; }
                k[j + 1] = cur;
            }
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Keys;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float start = k[0].time, end = k[k.Length - 1].time, len = end - start;
            if (time < start) time = Wrap(time, start, len, m_PreWrapMode);
            else if (time > end) time = Wrap(time, start, len, m_PostWrapMode);
            if (time <= start) return k[0].value;
            if (time >= end) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time) i++;
            return Hermite(k[i], k[i + 1], time);
        }

        static float Wrap(float time, float start, float len, WrapMode mode)
        {
            if (len <= 0f) return start;
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, len);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, len);
            return time;
        }

        static float Hermite(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            // An infinite tangent makes the segment a step.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        // Adds a key with smooth tangents (the slope between its neighbours); -1 when a key is already at that time.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0) SmoothKeyTangents(index);
            return index;
        }
        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Keys.Length; i++) if (m_Keys[i].time == key.time) return -1;
            List<Keyframe> list = new List<Keyframe>(m_Keys);
            int at = 0;
            while (at < list.Count && list[at].time < key.time) at++;
            list.Insert(at, key);
            m_Keys = list.ToArray();
            return at;
        }
        void SmoothKeyTangents(int index)
        {
            Keyframe k = m_Keys[index];
            float slope = 0f;
            if (index > 0 && index < m_Keys.Length - 1)
            {
                Keyframe p = m_Keys[index - 1], n = m_Keys[index + 1];
                slope = (n.value - p.value) / (n.time - p.time);
            }
            k.inTangent = slope; k.outTangent = slope;
            m_Keys[index] = k;
        }
        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Length) throw new ArgumentException("Index out of bounds.");
            List<Keyframe> list = new List<Keyframe>(m_Keys);
            list.RemoveAt(index);
            m_Keys = list.ToArray();
        }
        public void CopyFrom(AnimationCurve other)
        {
            m_Keys = (Keyframe[])other.m_Keys.Clone();
            m_PreWrapMode = other.m_PreWrapMode;
            m_PostWrapMode = other.m_PostWrapMode;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }
    }
}
