// Stand-in for Behavior Designer's behavior manager: copies an external tree per agent, binds shared variables and runs the tasks with the library's documented semantics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// The library runs every tree from one scene-wide BehaviorManager. This stub instead creates
    /// one runner per Behavior, built when that Behavior loads its tree and ticked once per frame
    /// from that Behavior's own Update.
    /// </summary>
    internal sealed class TreeRunner
    {
        private readonly Behavior _owner;
        private readonly ExternalBehavior _tree;
        private readonly List<Task> _all = new List<Task>();
        private int _tick;

        internal TreeRunner(Behavior owner, ExternalBehavior tree)
        {
            _owner = owner;
            _tree = tree;
            Collect(tree.Root);
            foreach (Task t in _all) t.Owner = owner;
            Bind();
        }

        private void Collect(Task t)
        {
            if (t == null) return;
            _all.Add(t);
            ParentTask p = t as ParentTask;
            if (p == null) return;
            if (p.Children == null) p.Children = new List<Task>();
            p.Children.RemoveAll(c => c == null);
            if (p.Children.Count > p.MaxChildren())
                Debug.LogError("Behavior tree " + _tree.name + ": " + p.GetType().Name + " takes at most " + p.MaxChildren() + " children");
            foreach (Task c in p.Children) Collect(c);
        }

        // ---- Copy and binding --------------------------------------------------------------------

        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, Type> _variableTypes = new Dictionary<Type, Type>();

        private static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (_fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return _fields[type] = list.ToArray();
        }

        /// <summary>The agent's own copy of a tree asset: its tasks and variables deep-copied.</summary>
        internal static ExternalBehavior Instantiate(ExternalBehavior asset)
        {
            ExternalBehavior copy = UnityEngine.Object.Instantiate(asset);
            copy.name = asset.name;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            copy.Variables = (List<SharedVariable>)Copy(asset.Variables, map) ?? new List<SharedVariable>();
            copy.Root = (Task)Copy(asset.Root, map);
            return copy;
        }

        private static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is UnityEngine.Object || v is Delegate || v is MemberInfo) return v;
            object done;
            if (!t.IsValueType && map.TryGetValue(v, out done)) return done;
            if (v is Array a)
            {
                Array r = (Array)a.Clone();
                map[v] = r;
                if (a.Rank == 1 && !t.GetElementType().IsPrimitive && !t.GetElementType().IsEnum)
                    for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
                return r;
            }
            object copy = MemberwiseCloneMethod.Invoke(v, null);
            if (!t.IsValueType) map[v] = copy;
            foreach (FieldInfo f in Fields(t))
            {
                if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
                f.SetValue(copy, Copy(f.GetValue(v), map));
            }
            return copy;
        }

        /// <summary>Points every shared variable field of every task at the tree's variable of that name.</summary>
        internal void Bind()
        {
            foreach (Task task in _all)
                foreach (FieldInfo f in Fields(task.GetType()))
                {
                    object value = f.GetValue(task);
                    if (value is SharedVariable sv)
                    {
                        SharedVariable bound = Lookup(sv, f.FieldType, task);
                        if (bound != sv) f.SetValue(task, bound);
                    }
                    else if (value is SharedVariable[] array)
                    {
                        for (int i = 0; i < array.Length; i++)
                            if (array[i] != null) array[i] = Lookup(array[i], array.GetType().GetElementType(), task);
                    }
                    else if (value is System.Collections.IList list && f.FieldType.IsGenericType && typeof(SharedVariable).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] != null) list[i] = Lookup((SharedVariable)list[i], f.FieldType.GetGenericArguments()[0], task);
                    }
                }
        }

        private SharedVariable Lookup(SharedVariable sv, Type type, Task task)
        {
            if (string.IsNullOrEmpty(sv.Name)) return sv;
            SharedVariable found = _tree.GetVariable(sv.Name);
            if (found == null || !type.IsInstanceOfType(found))
            {
                if (sv.IsShared)
                    Debug.LogWarning("Behavior tree " + _tree.name + ": " + task.GetType().Name + " refers to " + sv.Name + ", which the tree has not as a " + type.Name);
                return sv;
            }
            return found;
        }

        /// <summary>A new shared variable whose value type is the value's type (null when there is none).</summary>
        internal static SharedVariable NewVariable(object value)
        {
            if (value == null) return null;
            Type vt = value.GetType(), found;
            if (!_variableTypes.TryGetValue(vt, out found))
            {
                Type[] candidates = typeof(SharedVariable).Assembly.GetTypes()
                    .Where(x => !x.IsAbstract && typeof(SharedVariable).IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null).ToArray();
                found = candidates.FirstOrDefault(x => ValueType(x) == vt) ?? candidates.FirstOrDefault(x => ValueType(x) != null && ValueType(x).IsAssignableFrom(vt));
                _variableTypes[vt] = found;
            }
            return found == null ? null : (SharedVariable)Activator.CreateInstance(found);
        }

        private static Type ValueType(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SharedVariable<>)) return t.GetGenericArguments()[0];
            return null;
        }

        // ---- Lifecycle ---------------------------------------------------------------------------

        internal void Awake() { foreach (Task t in _all) t.OnAwake(); }
        internal void Pause(bool paused) { foreach (Task t in _all) t.OnPause(paused); }
        internal void Complete() { foreach (Task t in _all) t.OnBehaviorComplete(); }

        internal void Stop()
        {
            Interrupt(_tree.Root);
            Complete();
        }

        // ---- Execution ---------------------------------------------------------------------------

        /// <summary>
        /// One frame: conditional aborts are checked along the running branch, then the tree runs
        /// from the root until a task is Running. A task that already ended this frame is not
        /// started again before the next frame.
        /// </summary>
        internal TaskStatus Tick()
        {
            _tick++;
            if (_tree.Root is ParentTask p && p.runActive) CheckAborts(p);
            return Execute(_tree.Root);
        }

        private TaskStatus Execute(Task t)
        {
            if (!t.runActive)
            {
                if (t.runEndTick == _tick) return TaskStatus.Running;
                t.runActive = true;
                t.runStartTick = _tick;
                if (t is ParentTask sp) Begin(sp);
                t.OnStart();
            }
            TaskStatus s;
            if (t is ParentTask p) s = p.CanRunParallelChildren() ? StepParallel(p) : Step(p);
            else s = t.OnUpdate();
            if (s != TaskStatus.Running && t.runActive) Finish(t, s);
            return s;
        }

        private static void Begin(ParentTask p)
        {
            p.runChild = -1;
            p.runChildStatus = TaskStatus.Success;
            p.runParallel.Clear();
        }

        private void Finish(Task t, TaskStatus s)
        {
            t.runActive = false;
            t.runEndTick = _tick;
            t.runLastStatus = s;
            t.OnEnd();
        }

        private TaskStatus Step(ParentTask p)
        {
            while (p.runActive)
            {
                if (p.runChild < 0)
                {
                    if (!p.CanExecute()) break;
                    int i = p.CurrentChildIndex();
                    if (i < 0 || i >= p.Children.Count) break;
                    p.runChild = i;
                }
                int index = p.runChild;
                TaskStatus s = Execute(p.Children[index]);
                if (s == TaskStatus.Running) return TaskStatus.Running;
                p.runChild = -1;
                p.runChildStatus = s;
                p.OnChildExecuted(s);
            }
            return p.OverrideStatus(p.Decorate(p.runChildStatus));
        }

        private TaskStatus StepParallel(ParentTask p)
        {
            while (p.CanExecute())
            {
                int i = p.CurrentChildIndex();
                if (i < 0 || i >= p.Children.Count || p.runParallel.Contains(i)) break;
                p.runParallel.Add(i);
                p.OnChildStarted(i);
            }
            foreach (int i in p.runParallel.ToArray())
            {
                TaskStatus s = Execute(p.Children[i]);
                if (s == TaskStatus.Running) continue;
                p.runParallel.Remove(i);
                p.OnChildExecuted(i, s);
                TaskStatus result = p.OverrideStatus(TaskStatus.Running);
                if (result != TaskStatus.Running)
                {
                    foreach (int j in p.runParallel) Interrupt(p.Children[j]);
                    p.runParallel.Clear();
                    return result;
                }
            }
            return p.OverrideStatus(TaskStatus.Running);
        }

        /// <summary>Ends a running task and its running children (OnEnd on each, innermost first).</summary>
        private void Interrupt(Task t)
        {
            if (t == null || !t.runActive) return;
            if (t is ParentTask p)
            {
                if (p.runChild >= 0) Interrupt(p.Children[p.runChild]);
                foreach (int i in p.runParallel) Interrupt(p.Children[i]);
                p.runChild = -1;
                p.runParallel.Clear();
            }
            t.runActive = false;
            t.runEndTick = _tick;
            t.OnEnd();
        }

        // ---- Conditional aborts --------------------------------------------------------------------

        /// <summary>
        /// Walks the running branch. A running composite with abort type Self re-evaluates the
        /// conditionals it already ran; a finished composite with LowerPriority to the left of
        /// the running child re-evaluates the conditionals of its last run. When one changes its
        /// result, the running branch is ended and execution goes on from that conditional with
        /// its new result. True when an abort happened.
        /// </summary>
        private bool CheckAborts(ParentTask p)
        {
            if (p.CanRunParallelChildren())
            {
                foreach (int i in p.runParallel.ToArray())
                    if (p.Children[i] is ParentTask cp && cp.runActive && CheckAborts(cp)) return true;
                return false;
            }
            int running = p.runChild;
            if (running < 0) return false;
            for (int k = 0; k < running; k++)
            {
                Composite c = p.Children[k] as Composite;
                if (c == null || c.runActive || c.runStartTick < p.runStartTick || c.CanRunParallelChildren()) continue;
                if (c.AbortType != AbortType.LowerPriority && c.AbortType != AbortType.Both) continue;
                TaskStatus s;
                int j = Reevaluate(c, c.Children.Count, c.runStartTick, c.runEndTick, out s);
                if (j < 0) continue;
                Interrupt(p.Children[running]);
                p.OnConditionalAbort(k);
                p.runChild = k;
                c.runActive = true;
                c.runStartTick = _tick;
                Begin(c);
                c.OnStart();
                Resume(c, j, s);
                return true;
            }
            if (p is Composite self && (self.AbortType == AbortType.Self || self.AbortType == AbortType.Both))
            {
                TaskStatus s;
                int j = Reevaluate(self, running, p.runStartTick, _tick, out s);
                if (j >= 0)
                {
                    Interrupt(p.Children[running]);
                    Resume(self, j, s);
                    return true;
                }
            }
            return p.Children[running] is ParentTask child && child.runActive && CheckAborts(child);
        }

        private int Reevaluate(ParentTask c, int count, int from, int to, out TaskStatus status)
        {
            for (int j = 0; j < count; j++)
            {
                Conditional cond = c.Children[j] as Conditional;
                if (cond == null || cond.runActive || cond.runEndTick < from || cond.runEndTick > to) continue;
                cond.OnStart();
                status = cond.OnUpdate();
                cond.OnEnd();
                if (status == TaskStatus.Running || status == cond.runLastStatus) continue;
                cond.runStartTick = cond.runEndTick = _tick;
                cond.runLastStatus = status;
                return j;
            }
            status = TaskStatus.Inactive;
            return -1;
        }

        private static void Resume(ParentTask c, int index, TaskStatus status)
        {
            c.runChild = -1;
            c.OnConditionalAbort(index);
            c.runChildStatus = status;
            c.OnChildExecuted(status);
        }
    }
}
