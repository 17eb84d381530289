// Stand-in for Unity's Animator: keeps parameters (bools, triggers, floats, integers) and the state
// last Play'ed, whose normalized time grows with time times speed; no clips are evaluated. A
// trigger stays set until ResetTrigger, as there is no state machine to consume it.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal int _fullPathHash, _shortNameHash;
        internal float _normalizedTime, _length;

        public int fullPathHash { get { return _fullPathHash; } }
        public int shortNameHash { get { return _shortNameHash; } }
        /// <summary>Whole part: loops done; fraction: progress in the current loop.</summary>
        public float normalizedTime { get { return _normalizedTime; } }
        /// <summary>No clips are evaluated, so every state lasts one second.</summary>
        public float length { get { return _length; } }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == _fullPathHash || h == _shortNameHash;
        }
    }

    public class Animator : Behaviour
    {
        private const float StateLength = 1f;

        private RuntimeAnimatorController _runtimeAnimatorController;
        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;

        [NonSerialized] private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        [NonSerialized] private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        [NonSerialized] private readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        [NonSerialized] private string _state = "";
        [NonSerialized] private float _stateTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _runtimeAnimatorController; }
            set { _runtimeAnimatorController = value; }
        }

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
        public void ResetTrigger(string name) { _bools[StringToHash(name)] = false; }
        public void ResetTrigger(int id) { _bools[id] = false; }
        public void SetBool(string name, bool value) { _bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { _bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return _bools.TryGetValue(id, out v) && v; }
        public void SetFloat(string name, float value) { _floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { _floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return _floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { _ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { _ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return _ints.TryGetValue(id, out v) ? v : 0; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string name = stateName ?? "";
            string shortName = name.Substring(name.LastIndexOf('.') + 1);
            bool same = shortName == _state;
            _state = shortName;
            if (!float.IsNegativeInfinity(normalizedTime)) _stateTime = normalizedTime * StateLength;
            else if (!same) _stateTime = 0f;
        }

        /// <summary>Back to the initial state: parameters cleared, no state played.</summary>
        public void Rebind()
        {
            _bools.Clear();
            _floats.Clear();
            _ints.Clear();
            _state = "";
            _stateTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info._shortNameHash = StringToHash(_state);
            info._fullPathHash = StringToHash("Base Layer." + _state);
            info._length = StateLength;
            info._normalizedTime = _stateTime / StateLength;
            return info;
        }

        internal void Advance()
        {
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            _stateTime += dt * speed;
        }

        internal override void EngineEnable()
        {
            MediaLoop.Ensure();
            MediaLoop.Animators.Add(this);
        }

        // Unity resets an Animator's state and parameters when it is disabled.
        internal override void EngineDisable()
        {
            MediaLoop.Animators.Remove(this);
            Rebind();
        }

        internal override void EngineDestroy() { MediaLoop.Animators.Remove(this); }
    }
}
