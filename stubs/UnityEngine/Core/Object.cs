// Stand-in for Unity's UnityEngine.Object: identity, names, Unity's "fake null" (a destroyed object
// equals null), Instantiate (hierarchy clone), Destroy at the end of the frame, DontDestroyOnLoad, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        [NonSerialized] internal int _instanceId = ++_nextId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name;

        public virtual string name { get { return _name ?? ""; } set { _name = value; } }

        public int GetInstanceID() { return _instanceId; }
        public override int GetHashCode() { return _instanceId; }
        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            return ReferenceEquals(this, o) || (o != null && this == o);
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----------------------------------------------------------------------

        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        private static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, parent, worldSpace, position, rotation);
        }

        // ---- Destroy --------------------------------------------------------------------------

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            PlayerLoop.QueueDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so any object is destroyed at once,
        /// whereas Unity refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            PlayerLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go);
        }

        // ---- Find -----------------------------------------------------------------------------

        internal static IEnumerable<Object> AllLiveObjects(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return PlayerLoop.ScriptableObjects.Where(o => !IsNull(o) && type.IsInstanceOfType(o)).Cast<Object>();
            if (type == typeof(GameObject))
                return PlayerLoop.GameObjects.Where(g => !IsNull(g) && g.activeInHierarchy).Cast<Object>();
            return PlayerLoop.GameObjects.Where(g => !IsNull(g) && g.activeInHierarchy)
                .SelectMany(g => g.ComponentList)
                .Where(c => !IsNull(c) && type.IsInstanceOfType(c))
                .Cast<Object>();
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return AllLiveObjects(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return AllLiveObjects(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) { return AllLiveObjects(type).ToArray(); }
    }
}
