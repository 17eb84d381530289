// Stand-in for Unity's serialization rules, shared by the asset reader and Instantiate's clone:
// which fields are serialized, and the defaults Unity's serializer gives (no null custom classes,
// lists or strings in a serialized field).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineType(Type t) { return t.Assembly == EngineAssembly; }

        /// <summary>The levels below which nothing is copied or read: bookkeeping of the object model.</summary>
        private static bool IsBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        /// <summary>
        /// The fields that make up an object's serialized state: for the game's own types Unity's
        /// rule (public or [SerializeField], not static, readonly or [NonSerialized], of a serializable
        /// type); for the stand-in's own types every instance field not marked [NonSerialized].
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (_fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (IsEngineType(t))
                    {
                        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        list.Add(f);
                    }
                    else if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
                        list.Add(f);
                }
            }
            result = list.ToArray();
            _fields[type] = result;
            return result;
        }

        internal static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        internal static bool IsSerializableType(Type t)
        {
            Type e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsSerializableType(e);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (IsEngineType(t)) return t.IsValueType || t.IsSerializable;
            if (t.IsGenericType) return false;
            return t.IsSerializable;
        }

        /// <summary>A custom class Unity would instantiate in a serialized field instead of leaving null.</summary>
        private static bool IsCustomClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && ElementType(t) == null && IsSerializableType(t);
        }

        /// <summary>A new instance with its field initialisers; without a parameterless constructor, a blank one as Unity's serializer makes.</summary>
        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Fills null serialized fields as Unity's serializer leaves them: "", empty arrays and lists, new custom class instances.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            if (obj == null || depth > 7) return;
            Type type = obj.GetType();
            if (IsEngineType(type) && !(obj is Object)) return;
            foreach (FieldInfo f in Fields(type))
            {
                if (IsEngineType(f.DeclaringType)) continue;
                object v = f.GetValue(obj);
                Type ft = f.FieldType;
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ElementType(ft) != null) v = NewInstance(ft);
                    else if (IsCustomClass(ft) && depth < 7) v = NewInstance(ft);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsCustomClass(ft) && !IsEngineType(ft)) FillDefaults(v, depth + 1);
                else if (ElementType(ft) != null && IsCustomClass(ElementType(ft)) && !IsEngineType(ElementType(ft)))
                    foreach (object e in (IEnumerable)v) FillDefaults(e, depth + 1);
            }
        }
    }
}
