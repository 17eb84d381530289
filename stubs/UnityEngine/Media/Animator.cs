// Stand-in for Unity's Animator: keeps the bools and triggers set on it; there is no state machine
// and no clips are evaluated, so Play changes nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        /// <summary>True while the animator is live (enabled on an active object) and so takes parameters.</summary>
        public bool isInitialized { get { return _live; } }

        /// <summary>A stable 32-bit hash of the name (FNV-1a over its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                h ^= b;
                h *= 16777619;
            }
            return unchecked((int)h);
        }

        public void SetTrigger(string name) { _bools[StringToHash(name)] = true; }
        public void SetTrigger(int id) { _bools[id] = true; }
        public void SetBool(string name, bool value) { _bools[StringToHash(name)] = value; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }

        /// <summary>Back to the initial state: parameters cleared.</summary>
        public void Rebind() { _bools.Clear(); }

        // Unity resets an Animator's state and parameters when it is disabled.
        internal override void EngineDisable() { Rebind(); }
    }
}
