// Stand-in for Unity's Material, MaterialPropertyBlock and Shader: a material's named properties (floats,
// colours, textures with offset and scale) are kept and reported back; nothing is drawn, so no renderer
// keeps a property block.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One named shader property as a material keeps it.</summary>
    [Serializable]
    internal class MaterialProperty
    {
        public string name;
        public float number;
        public Vector4 vector;
        public Texture texture;
        public Vector2 offset;
        public Vector2 scale = Vector2.one;
        public bool hasVector;

        internal MaterialProperty Copy()
        {
            return new MaterialProperty { name = name, number = number, vector = vector, texture = texture, offset = offset, scale = scale, hasVector = hasVector };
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
        /// <summary>A copy of the source's shader and properties (a blank material when the source is missing).</summary>
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            m_Shader = source.m_Shader;
            m_Properties = MaterialProperty.CopyList(source.m_Properties);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        private MaterialProperty Get(string name) { return MaterialProperty.Find(m_Properties, name, false); }
        private MaterialProperty Set(string name) { return MaterialProperty.Find(m_Properties, name, true); }

        public void SetFloat(string name, float value) { Set(name).number = value; }

        public void SetColor(string name, Color value) { MaterialProperty p = Set(name); p.vector = value; p.hasVector = true; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IDToName(nameID), value); }
        public Color GetColor(string name) { MaterialProperty p = Get(name); return p == null || !p.hasVector ? Color.white : (Color)p.vector; }
        public Color GetColor(int nameID) { return GetColor(Shader.IDToName(nameID)); }

        public void SetTexture(string name, Texture value) { Set(name).texture = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToName(nameID), value); }
        public Texture GetTexture(string name) { MaterialProperty p = Get(name); return p == null ? null : p.texture; }
        public void SetTextureOffset(string name, Vector2 value) { Set(name).offset = value; }
        public Vector2 GetTextureOffset(string name) { MaterialProperty p = Get(name); return p == null ? Vector2.zero : p.offset; }
        public void SetTextureScale(string name, Vector2 value) { Set(name).scale = value; }
        public Vector2 GetTextureScale(string name) { MaterialProperty p = Get(name); return p == null ? Vector2.one : p.scale; }
    }

    /// <summary>Per-renderer property overrides; Renderer.SetPropertyBlock does not keep them, so the block keeps nothing.</summary>
    public sealed class MaterialPropertyBlock
    {
        public void SetTexture(int nameID, Texture value) { }
    }
}
