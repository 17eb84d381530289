// Stand-in for Unity's ScriptableObject: CreateInstance runs Awake and OnEnable as Unity does.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)SerializedFields.NewInstance(type);
            SerializedFields.FillDefaults(so);
            so.Register();
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
        {
            Type t = AssetReader.FindType(className);
            return t == null ? null : CreateInstance(t);
        }

        internal void Register()
        {
            PlayerLoop.ScriptableObjects.Add(this);
            PlayerLoop.Call(this, "Awake");
            PlayerLoop.Call(this, "OnEnable");
        }
    }
}
