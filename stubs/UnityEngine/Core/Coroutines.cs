// Stand-in for Unity's coroutine scheduler and yield instructions: null (next frame), WaitForSeconds
// (scaled), WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, nested IEnumerator and
// Coroutine, AsyncOperation, CustomYieldInstruction, WaitUntil/WaitWhile.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal IEnumerator Root;
        internal string MethodName;
        internal bool Done;
        internal object Waiting;
        internal float ResumeAt;
        internal int YieldFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f) _until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < _until;
                if (!wait) _until = -1f;
                return wait;
            }
        }
        public override void Reset() { _until = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return !_predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting { get { return _predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _isDone;
        internal float _progress;
        public bool isDone { get { return _isDone; } }
        public float progress { get { return _progress; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            _isDone = true;
            _progress = 1f;
            completed?.Invoke(this);
        }
    }

    internal static class Coroutines
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        private static List<Coroutine> _all = new List<Coroutine>();

        internal static void Reset() { _all = new List<Coroutine>(); }

        /// <summary>
        /// Starting never checks whether the owner's object is active, so the routine runs at once;
        /// Unity refuses to start a coroutine on an inactive GameObject and logs an error.
        /// </summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { Owner = owner, Root = routine };
            c.Stack.Push(routine);
            _all.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c, IEnumerator e, string name)
        {
            foreach (Coroutine k in _all)
                if (ReferenceEquals(k.Owner, owner) && ((c != null && k == c) || (e != null && k.Root == e) || (name != null && k.MethodName == name)))
                    k.Done = true;
            _all.RemoveAll(k => k.Done);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine k in _all) if (ReferenceEquals(k.Owner, owner)) k.Done = true;
            _all.RemoveAll(k => k.Done);
        }

        private static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    c.Done = true;
                    break;
                }
                if (c.Done) break;
                if (!more)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { c.Done = true; break; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !ReferenceEquals(nested, top))
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Waiting = y;
                c.YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.ResumeAt = Time.time + w.Seconds;
                return;
            }
            _all.Remove(c);
        }

        private static bool Ready(Coroutine c, Phase phase)
        {
            object w = c.Waiting;
            if (w is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update || Time.frameCount <= c.YieldFrame) return false;
            if (w is WaitForSeconds) return Time.time + 1e-5f >= c.ResumeAt;
            if (w is Coroutine other) return other.Done;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        internal static void Tick(Phase phase)
        {
            foreach (Coroutine c in _all.ToArray())
            {
                if (c.Done) continue;
                if (Object.IsNull(c.Owner)) { c.Done = true; _all.Remove(c); continue; }
                if (c.Waiting == null && phase != Phase.Update) continue;
                // A coroutine whose object is inactive is only skipped here and carries on once
                // the object is active again; Unity stops all of a MonoBehaviour's coroutines when
                // its GameObject is deactivated.
                if (!c.Owner.gameObject.activeInHierarchy) continue;
                if (Ready(c, phase)) Advance(c);
            }
        }
    }
}
