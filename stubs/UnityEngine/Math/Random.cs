// Stand-in for Unity's Random: a seedable xorshift128 generator whose state can be saved and restored; fixed seed at start, so runs are deterministic.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            public int s0;
            public int s1;
            public int s2;
            public int s3;
        }

        const int DefaultSeed = 0x5EED;
        /// <summary>
        /// This stub starts from the same fixed seed on every run. Unity instead seeds its
        /// generator from an arbitrary value at startup, so its sequences differ between runs
        /// unless InitState is called.
        /// </summary>
        static State s_State = MakeState(DefaultSeed);

        static State MakeState(int seed)
        {
            State st = new State();
            unchecked
            {
                uint x = (uint)seed;
                st.s0 = (int)x;
                x = 1812433253u * x + 1u; st.s1 = (int)x;
                x = 1812433253u * x + 1u; st.s2 = (int)x;
                x = 1812433253u * x + 1u; st.s3 = (int)x;
            }
            if ((st.s0 | st.s1 | st.s2 | st.s3) == 0) st.s3 = 1;
            return st;
        }

        public static void InitState(int seed) { s_State = MakeState(seed); }

        /// <summary>Back to the fixed seed of a fresh start.</summary>
        internal static void Reset() { s_State = MakeState(DefaultSeed); }

        public static State state { get { return s_State; } set { s_State = value; } }

        static uint NextUInt()
        {
            unchecked
            {
                uint x = (uint)s_State.s0, w = (uint)s_State.s3;
                uint t = x ^ (x << 11);
                s_State.s0 = s_State.s1;
                s_State.s1 = s_State.s2;
                s_State.s2 = s_State.s3;
                w = w ^ (w >> 19) ^ t ^ (t >> 8);
                s_State.s3 = (int)w;
                return w;
            }
        }

        // In [0, 1], both ends included.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }
        // The max is excluded; when max < min the result lies in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive)
                return (int)(minInclusive + (long)(NextUInt() % (ulong)((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(NextUInt() % (ulong)((long)minInclusive - maxExclusive)));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
            }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
        }
        public static Quaternion rotationUniform
        {
            get
            {
                // Uniformly distributed unit quaternion from three uniform numbers.
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }
        public static Quaternion rotation { get { return rotationUniform; } }
    }
}
