// Stand-in for Unity's Material, MaterialPropertyBlock and Shader: named properties (floats, colours,
// vectors, textures with offset and scale) that are kept and reported back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One named shader property as a material or property block keeps it.</summary>
    [Serializable]
    internal class MaterialProperty
    {
        public string name;
        public float number;
        public Vector4 vector;
        public Texture texture;
        public Vector2 offset;
        public Vector2 scale = Vector2.one;
        public bool hasNumber, hasVector, hasTexture;

        internal MaterialProperty Copy()
        {
            return new MaterialProperty { name = name, number = number, vector = vector, texture = texture, offset = offset, scale = scale, hasNumber = hasNumber, hasVector = hasVector, hasTexture = hasTexture };
        }
        internal static List<MaterialProperty> CopyList(List<MaterialProperty> source)
        {
            List<MaterialProperty> l = new List<MaterialProperty>(source.Count);
            foreach (MaterialProperty p in source) l.Add(p.Copy());
            return l;
        }
        internal static MaterialProperty Find(List<MaterialProperty> list, string name, bool create)
        {
            foreach (MaterialProperty p in list) if (p.name == name) return p;
            if (!create) return null;
            MaterialProperty n = new MaterialProperty { name = name };
            list.Add(n);
            return n;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly List<string> _names = new List<string>();
        private static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        public Shader() { }

        /// <summary>A stable id per property name for this run of the program.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (_ids.TryGetValue(name, out id)) return id;
            id = _names.Count;
            _names.Add(name);
            _ids[name] = id;
            return id;
        }
        internal static string IDToName(int id) { return id >= 0 && id < _names.Count ? _names[id] : "<unknown property " + id + ">"; }

        /// <summary>A shader object with that name (the same one for every call with the name).</summary>
        public static Shader Find(string name)
        {
            Shader s;
            if (_found.TryGetValue(name, out s) && s != null) return s;
            s = new Shader { name = name };
            _found[name] = s;
            return s;
        }
    }

    /// <summary>
    /// A material: its shader and named properties. A colour never set reads white, a float 0,
    /// a texture null with offset 0 and scale 1 (the blank placeholder of missing art).
    /// </summary>
    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private List<MaterialProperty> m_Properties = new List<MaterialProperty>();

        internal Material() { }
        public Material(Shader shader) { m_Shader = shader; }
        /// <summary>A copy of the source's shader and properties (a blank material when the source is missing).</summary>
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        private MaterialProperty Get(string name) { return MaterialProperty.Find(m_Properties, name, false); }
        private MaterialProperty Set(string name) { return MaterialProperty.Find(m_Properties, name, true); }

        public void SetFloat(string name, float value) { MaterialProperty p = Set(name); p.number = value; p.hasNumber = true; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
        public float GetFloat(string name) { MaterialProperty p = Get(name); return p == null ? 0f : p.number; }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToName(nameID)); }

        public void SetColor(string name, Color value) { SetVector(name, value); }
        public void SetColor(int nameID, Color value) { SetVector(nameID, value); }
        public Color GetColor(string name) { MaterialProperty p = Get(name); return p == null || !p.hasVector ? Color.white : (Color)p.vector; }
        public Color GetColor(int nameID) { return GetColor(Shader.IDToName(nameID)); }
        public void SetVector(string name, Vector4 value) { MaterialProperty p = Set(name); p.vector = value; p.hasVector = true; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IDToName(nameID), value); }
        public Vector4 GetVector(string name) { MaterialProperty p = Get(name); return p == null ? Vector4.zero : p.vector; }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.IDToName(nameID)); }

        public void SetTexture(string name, Texture value) { MaterialProperty p = Set(name); p.texture = value; p.hasTexture = true; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToName(nameID), value); }
        public Texture GetTexture(string name) { MaterialProperty p = Get(name); return p == null ? null : p.texture; }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToName(nameID)); }
        public void SetTextureOffset(string name, Vector2 value) { MaterialProperty p = Set(name); p.offset = value; p.hasTexture = true; }
        public void SetTextureOffset(int nameID, Vector2 value) { SetTextureOffset(Shader.IDToName(nameID), value); }
        public Vector2 GetTextureOffset(string name) { MaterialProperty p = Get(name); return p == null ? Vector2.zero : p.offset; }
        public Vector2 GetTextureOffset(int nameID) { return GetTextureOffset(Shader.IDToName(nameID)); }
        public void SetTextureScale(string name, Vector2 value) { MaterialProperty p = Set(name); p.scale = value; p.hasTexture = true; }
        public void SetTextureScale(int nameID, Vector2 value) { SetTextureScale(Shader.IDToName(nameID), value); }
        public Vector2 GetTextureScale(string name) { MaterialProperty p = Get(name); return p == null ? Vector2.one : p.scale; }
        public Vector2 GetTextureScale(int nameID) { return GetTextureScale(Shader.IDToName(nameID)); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Shader = mat.m_Shader;
            m_Properties = MaterialProperty.CopyList(mat.m_Properties);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly List<MaterialProperty> Properties = new List<MaterialProperty>();

        public void Clear() { Properties.Clear(); }

        private MaterialProperty Get(int id) { return MaterialProperty.Find(Properties, Shader.IDToName(id), false); }
        private MaterialProperty Set(int id) { return MaterialProperty.Find(Properties, Shader.IDToName(id), true); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { MaterialProperty p = Set(nameID); p.number = value; p.hasNumber = true; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { MaterialProperty p = Get(nameID); return p == null ? 0f : p.number; }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { MaterialProperty p = Set(nameID); p.vector = value; p.hasVector = true; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { MaterialProperty p = Get(nameID); return p == null ? Vector4.zero : p.vector; }
        public void SetColor(string name, Color value) { SetVector(name, value); }
        public void SetColor(int nameID, Color value) { SetVector(nameID, value); }
        public Color GetColor(string name) { return GetVector(name); }
        public Color GetColor(int nameID) { return GetVector(nameID); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { MaterialProperty p = Set(nameID); p.texture = value; p.hasTexture = true; }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { MaterialProperty p = Get(nameID); return p == null ? null : p.texture; }
    }
}
