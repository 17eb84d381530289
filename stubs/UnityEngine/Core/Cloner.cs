// Stand-in for Unity's Instantiate: clones a GameObject hierarchy (new components get their field
// initialisers, then the serialized fields are deep-copied, references into the cloned hierarchy
// point at the clones), then the clone is placed and activated (Awake/OnEnable inside Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Component CreateComponent(Type type)
        {
            Component c = (Component)SerializedFields.NewInstance(type);
            SerializedFields.FillDefaults(c);
            return c;
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                Object copy = (Object)SerializedFields.NewInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) so.Register();
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneHierarchy(source, map);
            foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c && !(kv.Key is Transform)) CopyFields(c, kv.Value, map);
                else if (kv.Key is Transform t) CopyTransform(t, (Transform)kv.Value);

            clone.name = source.name + "(Clone)";
            Transform ct = clone._transform;
            if (parent != null)
            {
                ct._parent = parent;
                parent._children.Add(ct);
            }
            if (position.HasValue)
            {
                ct.position = position.Value;
                ct.rotation = rotation.Value;
            }
            else if (parent != null && worldSpace)
            {
                Transform st = source._transform;
                ct.position = st.position;
                ct.rotation = st.rotation;
            }
            Bring(clone, parent == null ? SceneManagement.SceneManager.GetActiveScene().handle : parent.gameObject._sceneHandle);
            if (clone.activeInHierarchy) PlayerLoop.HierarchyActivationChanged(clone, true);
            return (Object)map[original];
        }

        private static void Bring(GameObject go, int scene)
        {
            go._isAsset = false;
            go._sceneHandle = scene;
            PlayerLoop.RegisterGameObject(go);
            foreach (Transform c in go._transform._children) Bring(c.gameObject, scene);
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go._activeSelf = source._activeSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            go.isStatic = source.isStatic;
            if (source._transform is RectTransform) go.SwapToRectTransform();
            map[source] = go;
            map[source._transform] = go._transform;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || Object.IsNull(c)) continue;
                Component n = CreateComponent(c.GetType());
                n._gameObject = go;
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                go.ComponentList.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject cc = CloneHierarchy(child.gameObject, map);
                cc._transform._parent = go._transform;
                go._transform._children.Add(cc._transform);
            }
            return go;
        }

        private static void CopyTransform(Transform s, Transform d)
        {
            d._localPosition = s._localPosition;
            d._localRotation = s._localRotation;
            d._localScale = s._localScale;
            if (s is RectTransform rs && d is RectTransform rd)
            {
                rd.anchorMin = rs.anchorMin; rd.anchorMax = rs.anchorMax; rd.pivot = rs.pivot; rd.sizeDelta = rs.sizeDelta;
            }
        }

        internal static void CopyFields(object source, object dest, Dictionary<object, object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields.Fields(source.GetType()))
                f.SetValue(dest, Copy(f.GetValue(source), map, depth));
        }

        private static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (v is Object o)
            {
                object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            // Past ten nested levels the original's object is shared, not copied, unlike Unity,
            // whose serializer does not copy data below that depth.
            if (depth > 10) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)v;
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in l) r.Add(Copy(e, map, depth + 1));
                return r;
            }
            if (t.IsValueType && !SerializedFields.Fields(t).Any(f => !f.FieldType.IsValueType && f.FieldType != typeof(string)))
                return v;
            if (!SerializedFields.IsSerializableType(t) && !SerializedFields.IsEngineType(t)) return v;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : SerializedFields.NewInstance(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
