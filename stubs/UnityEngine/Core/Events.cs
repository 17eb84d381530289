// Stand-in for Unity's UnityEvent and UnityAction: the persistent calls an asset sets up (target
// object and method name, with the event's own argument or a fixed one), then the runtime listeners
// in the order they were added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> _listeners = new List<Delegate>();

        /// <summary>A call set up in an asset; a GameObject target means the first of its components with the method.</summary>
        [Serializable]
        public class PersistentCall
        {
            public Object m_Target;
            public string m_MethodName;
            public string m_StringArgument;
            public float m_FloatArgument;
            public int m_IntArgument;
            public bool m_BoolArgument;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls)
            {
                if (call.m_Target == null) continue;
                // A GameObject target is searched only through its components, so methods of
                // GameObject itself, such as SetActive, are never reached in this stub; in Unity,
                // a call whose target is a GameObject calls that GameObject's own method.
                IEnumerable<object> targets = call.m_Target is GameObject g ? g.GetComponents<Component>() : new object[] { call.m_Target };
                foreach (object target in targets)
                {
                    MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                        .Where(x => x.Name == call.m_MethodName && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length == args.Length ? 0 : 1).FirstOrDefault();
                    if (m == null) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object arg = ps.Length == 0 ? null : args.Length == 1 && ps[0].ParameterType.IsInstanceOfType(args[0]) ? args[0]
                        : ps[0].ParameterType == typeof(string) ? call.m_StringArgument : ps[0].ParameterType == typeof(float) ? call.m_FloatArgument
                        : ps[0].ParameterType == typeof(int) ? call.m_IntArgument : ps[0].ParameterType == typeof(bool) ? (object)call.m_BoolArgument : null;
                    m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                    break;
                }
            }
        }

        protected void AddDelegate(Delegate d) { _listeners.Add(d); }
        protected void RemoveDelegate(Delegate d) { int i = _listeners.LastIndexOf(d); if (i >= 0) _listeners.RemoveAt(i); }
        public void RemoveAllListeners() { _listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke() { InvokePersistent(); foreach (Delegate d in _listeners.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in _listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (Delegate d in _listeners.ToArray()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); foreach (Delegate d in _listeners.ToArray()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2); }
    }
}
