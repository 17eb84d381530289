// Stand-in for Unity's GameObject: components, activation (Awake/OnEnable/OnDisable as Unity orders
// them), tags, layers, Find, SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal int _sceneHandle;
        private string _tag = "Untagged";

        /// <summary>
        /// The layer is a plain field that takes any int here, while Unity logs an error for a
        /// value outside 0 to 31.
        /// </summary>
        public int layer;
        public bool isStatic;
        /// <summary>
        /// This stub accepts any string as a tag and turns null into "Untagged"; Unity throws when
        /// the tag is not defined in the project's tag settings.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value ?? "Untagged"; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, params Type[] components)
        {
            this.name = name;
            _isAsset = asset;
            bool rect = components != null && components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            ComponentList.Add(_transform);
            if (!asset)
            {
                _sceneHandle = SceneManager.GetActiveScene().handle;
                PlayerLoop.RegisterGameObject(this);
            }
            if (components != null)
                foreach (Type t in components)
                    if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return new Scene(_sceneHandle); } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || _destroyed) return false;
                Transform p = _transform._parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        internal bool InScene { get { return !_isAsset && !_destroyed; } }

        /// <summary>The object and its components read as destroyed from now on; nothing is called.</summary>
        internal void MarkDestroyed()
        {
            foreach (Component c in ComponentList) c._destroyed = true;
            _destroyed = true;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after && InScene) PlayerLoop.HierarchyActivationChanged(this, after);
        }

        public bool CompareTag(string tag) { return _tag == tag; }

        // ---- Components -----------------------------------------------------------------------

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(_transform is RectTransform)) SwapToRectTransform();
                return _transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            // No DisallowMultipleComponent check is made, so a second copy of such a component is
            // still added; Unity refuses it, logs an error and returns null.
            Component c = Cloner.CreateComponent(type);
            c._gameObject = this;
            ComponentList.Add(c);
            if (InScene) PlayerLoop.ComponentAdded(c);
            return c;
        }

        internal void SwapToRectTransform()
        {
            Transform old = _transform;
            RectTransform rt = new RectTransform();
            rt._gameObject = this;
            rt.CopyFromTransform(old);
            _transform = rt;
            ComponentList[ComponentList.IndexOf(old)] = rt;
            old._destroyed = true;
        }

        private static bool Matches(Component c, Type type) { return !IsNull(c) && type.IsInstanceOfType(c); }

        public Component GetComponent(Type type) { return ComponentList.FirstOrDefault(c => Matches(c, type)); }
        public T GetComponent<T>() { object c = GetComponent(typeof(T)); return c == null ? default(T) : (T)c; }
        public Component GetComponent(string type) { return ComponentList.FirstOrDefault(c => !IsNull(c) && c.GetType().Name == type); }

        public Component[] GetComponents(Type type) { return ComponentList.Where(c => Matches(c, type)).ToArray(); }
        public T[] GetComponents<T>() { return ComponentList.Where(c => Matches(c, typeof(T))).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in _transform._children.ToArray())
                foreach (GameObject g in child.gameObject.SelfAndDescendants(includeInactive))
                    yield return g;
        }
        internal IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (Transform t = _transform; t != null; t = t._parent)
                if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.ComponentList).FirstOrDefault(c => Matches(c, type));
        }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { object c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default(T) : (T)c; }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g.ComponentList).Where(c => Matches(c, type)).ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

        public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(g => g.ComponentList).FirstOrDefault(c => Matches(c, type));
        }
        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive) { object c = GetComponentInParent(typeof(T), includeInactive); return c == null ? default(T) : (T)c; }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            return SelfAndAncestors(includeInactive).SelectMany(g => g.ComponentList).Where(c => Matches(c, type)).ToArray();
        }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }

        // ---- Find -----------------------------------------------------------------------------

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in PlayerLoop.GameObjects.Where(g => g.InScene && g.activeInHierarchy && g._transform._parent == null && g.name == parts[0]))
                {
                    Transform t = root.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return PlayerLoop.GameObjects.FirstOrDefault(g => g.InScene && g.activeInHierarchy && g.name == name);
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined only finds nothing here and gives null, unlike Unity,
            // which throws for an undefined tag.
            return PlayerLoop.GameObjects.FirstOrDefault(g => g.InScene && g.activeInHierarchy && g._tag == tag);
        }

        // ---- Messages -------------------------------------------------------------------------

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject g in SelfAndDescendants(false).ToList()) any |= Messages.Send(g, methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
    }

    /// <summary>Finds and calls Unity message methods (public or not, declared anywhere up the hierarchy).</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>The methods of that name and at most one parameter, from the lowest class that declares one, fewest parameters first.</summary>
        private static MethodInfo[] All(Type type, string name)
        {
            MethodInfo[] all;
            if (!_cache.TryGetValue((type, name), out all))
            {
                List<MethodInfo> found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) found.Add(m);
                    if (found.Count > 0) break;
                }
                all = found.OrderBy(m => m.GetParameters().Length).ToArray();
                _cache[(type, name)] = all;
            }
            return all;
        }

        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo[] all = All(type, name);
            return all.Length > 0 ? all[0] : null;
        }

        internal static MethodInfo Find(Type type, string name, object arg)
        {
            MethodInfo[] all = All(type, name);
            foreach (MethodInfo m in all)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
            }
            return all.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Calls the method on every MonoBehaviour of the object; true when one had it.</summary>
        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (!(c is MonoBehaviour) || Object.IsNull(c)) continue;
                MethodInfo m = Find(c.GetType(), name, arg);
                if (m == null) continue;
                any = true;
                Call(c, m, arg);
            }
            return any;
        }
    }
}
