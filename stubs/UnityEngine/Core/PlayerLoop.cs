// Stand-in for Unity's player loop: the MonoBehaviour lifecycle in Unity's order (Awake/OnEnable on
// activation, Start before the first Update, FixedUpdate on a fixed step, Update, coroutines,
// Invoke, LateUpdate, end of frame, Destroy at the end of the frame) over simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        internal const float FrameTime = 1f / 60f;

        internal static List<GameObject> GameObjects = new List<GameObject>();
        internal static List<ScriptableObject> ScriptableObjects = new List<ScriptableObject>();
        private static List<Behaviour> _live = new List<Behaviour>();
        private static List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
        private static List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        private static List<InvokeEntry> _invokes = new List<InvokeEntry>();

        internal static bool QuitRequested;
        internal static bool HasQuit;
        internal static bool InFixedStep;

        /// <summary>Engine modules (physics) that run after each FixedUpdate; registered once per process.</summary>
        internal static readonly List<Action> AfterFixedUpdate = new List<Action>();
        /// <summary>Engine modules (culling, visibility) that run after LateUpdate; registered once per process.</summary>
        internal static readonly List<Action> AfterLateUpdate = new List<Action>();
        /// <summary>Engine modules' static state to clear when the world is reset; registered once per process.</summary>
        internal static readonly List<Action> OnReset = new List<Action>();

        private class InvokeEntry { public MonoBehaviour Target; public string Method; public float Time; }

        internal static void Reset()
        {
            // Everything of the old world reads as destroyed, so the game's singletons load anew.
            foreach (GameObject g in GameObjects) g.MarkDestroyed();
            foreach (ScriptableObject so in ScriptableObjects) so._destroyed = true;
            GameObjects = new List<GameObject>();
            ScriptableObjects = new List<ScriptableObject>();
            _live = new List<Behaviour>();
            _startQueue = new List<MonoBehaviour>();
            _destroyQueue = new List<(Object, float)>();
            _invokes = new List<InvokeEntry>();
            QuitRequested = HasQuit = InFixedStep = false;
            Coroutines.Reset();
            foreach (Action a in OnReset) a();
        }

        // ---- Registration and activation ------------------------------------------------------

        internal static void RegisterGameObject(GameObject go) { GameObjects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                foreach (GameObject g in go.SelfAndDescendants(false).ToList())
                {
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        if (!g.activeInHierarchy) break;
                        if (!Object.IsNull(c)) Activate(c);
                    }
                }
            }
            else
            {
                foreach (GameObject g in go.SelfAndDescendants(true).ToList())
                {
                    if (g.activeInHierarchy) continue;
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Activate(b); else Deactivate(b);
        }

        private static void Activate(Component c)
        {
            if (c is MonoBehaviour mb && !mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
                if (mb._destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (c._live || c._destroyed) return;
            if (c is Behaviour b && !b._enabled) return;
            c._live = true;
            if (c is Behaviour lb) _live.Add(lb);
            c.EngineEnable();
            if (c is MonoBehaviour m)
            {
                Call(m, "OnEnable");
                if (!m._started && !m._startQueued && m._live)
                {
                    m._startQueued = true;
                    _startQueue.Add(m);
                }
            }
        }

        private static void Deactivate(Component c)
        {
            if (!c._live) return;
            c._live = false;
            if (c is Behaviour b) _live.Remove(b);
            if (c is MonoBehaviour m) Call(m, "OnDisable");
            c.EngineDisable();
        }

        // ---- Calls ----------------------------------------------------------------------------

        internal static object Call(Object target, string method)
        {
            MethodInfo m = Messages.Find(target.GetType(), method);
            if (m == null || m.GetParameters().Length != 0) return null;
            return Messages.Call(target, m, null);
        }

        private static void RunStarts()
        {
            while (_startQueue.Count > 0)
            {
                List<MonoBehaviour> batch = _startQueue;
                _startQueue = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in batch)
                {
                    mb._startQueued = false;
                    if (mb._destroyed || mb._started || !mb._live) continue;
                    mb._started = true;
                    object r = Call(mb, "Start");
                    if (r is IEnumerator e && !mb._destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
                }
            }
        }

        private static void RunPhase(string method)
        {
            foreach (Behaviour b in _live.ToArray())
            {
                if (!(b is MonoBehaviour mb) || !mb._live || !mb._started || mb._destroyed) continue;
                Call(mb, method);
            }
        }

        // ---- The frame ------------------------------------------------------------------------

        internal static void Step()
        {
            if (HasQuit) return;
            Time.BeginFrame();
            Input.BeginFrame();
            SceneManager.ProcessPending();
            RunStarts();

            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                InFixedStep = true;
                RunStarts();
                RunPhase("FixedUpdate");
                foreach (Action a in AfterFixedUpdate.ToArray()) a();
                Coroutines.Tick(Coroutines.Phase.FixedUpdate);
                InFixedStep = false;
            }

            RunStarts();
            RunPhase("Update");
            Coroutines.Tick(Coroutines.Phase.Update);
            RunInvokes();
            RunStarts();
            RunPhase("LateUpdate");
            foreach (Action a in AfterLateUpdate.ToArray()) a();
            Coroutines.Tick(Coroutines.Phase.EndOfFrame);
            // Due destroys run only after the end-of-frame coroutine tick, so a coroutine resuming
            // at end of frame still sees objects destroyed this frame as alive. Unity carries out
            // delayed destruction after the Update loop and before rendering, which comes before
            // that wait ends.
            RunDestroys();
            if (QuitRequested) Quit();
        }

        // ---- Invoke ---------------------------------------------------------------------------

        internal static void AddInvoke(MonoBehaviour mb, string method, float time)
        {
            _invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = Time.time + time });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            _invokes.RemoveAll(e => e.Target == mb && (method == null || e.Method == method));
        }
        private static void RunInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (Object.IsNull(e.Target)) { _invokes.Remove(e); continue; }
                if (Time.time + 1e-5f < e.Time) continue;
                _invokes.Remove(e);
                MethodInfo m = Messages.Find(e.Target.GetType(), e.Method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                else Messages.Call(e.Target, m, null);
            }
        }

        // ---- Destroy --------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            _destroyQueue.Add((obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            List<(Object, float)> due = _destroyQueue.Where(d => d.Item2 <= Time.time + 1e-5f).ToList();
            _destroyQueue.RemoveAll(d => d.Item2 <= Time.time + 1e-5f);
            foreach ((Object o, float t) in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform t && t.gameObject != null && !t.gameObject._destroyed && t.gameObject._transform == t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Component c) DestroyComponent(c, true);
            else
            {
                if (obj is ScriptableObject so)
                {
                    Call(so, "OnDisable");
                    Call(so, "OnDestroy");
                    ScriptableObjects.Remove(so);
                }
                obj._destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            bool inScene = go.InScene;
            List<GameObject> all = go.SelfAndDescendants(true).ToList();
            if (inScene)
            {
                foreach (GameObject g in all)
                    foreach (Component c in g.ComponentList.ToArray()) Deactivate(c);
                foreach (GameObject g in all)
                    foreach (Component c in g.ComponentList.ToArray()) DestroyComponent(c, false);
            }
            Transform p = go.transform._parent;
            if (p != null) p._children.Remove(go.transform);
            foreach (GameObject g in all) g.MarkDestroyed();
            GameObjects.RemoveAll(g => g._destroyed);
        }

        private static void DestroyComponent(Component c, bool removeFromObject)
        {
            if (c._destroyed) return;
            Deactivate(c);
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                _invokes.RemoveAll(e => ReferenceEquals(e.Target, mb));
                if (mb._awoken) Call(mb, "OnDestroy");
            }
            c.EngineDestroy();
            if (removeFromObject)
            {
                c._destroyed = true;
                c.gameObject.ComponentList.Remove(c);
            }
        }

        // ---- Quit -----------------------------------------------------------------------------

        internal static void Quit()
        {
            if (HasQuit) return;
            foreach (GameObject g in GameObjects.Where(g => g.activeInHierarchy).ToList())
                foreach (Component c in g.ComponentList.ToArray())
                    if (c is MonoBehaviour mb && !mb._destroyed) Call(mb, "OnApplicationQuit");
            foreach (GameObject g in GameObjects.Where(g => g._transform._parent == null && !g._destroyed).ToList()) DestroyNow(g);
            PlayerPrefs.Save();
            HasQuit = true;
        }

        internal static void SendToAll(string method, object arg)
        {
            foreach (GameObject g in GameObjects.Where(g => g.activeInHierarchy).ToList())
                Messages.Send(g, method, arg);
        }
    }
}
