// Stand-in for Unity's Resources: Load, LoadAll and LoadAsync read the JSON assets of AssetReader.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static Object As(Object o, Type type)
        {
            if (o == null || type == null) return o;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return null;
        }

        public static Object Load(string path) { return AssetReader.Load(path); }
        public static Object Load(string path, Type systemTypeInstance) { return As(AssetReader.Load(path), systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)As(AssetReader.Load(path), typeof(T)); }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return AssetReader.PathsUnder(path).Select(p => As(AssetReader.Load(p), systemTypeInstance)).Where(o => o != null).ToArray();
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The load runs at once and the returned request is already complete, unlike Unity, where
        /// LoadAsync finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }

        /// <summary>
        /// Nothing is freed in this stub and the operation comes back already complete, unlike
        /// Unity, which unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
