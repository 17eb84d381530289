// Stand-in for Unity's Renderer family (Renderer, SpriteRenderer, MeshRenderer, MeshFilter, LineRenderer,
// TrailRenderer) and SortingLayer: they keep what is set on them, have approximate world bounds, and send
// OnBecameVisible/OnBecameInvisible as their bounds enter and leave a camera's view. Nothing is drawn.
using System;

namespace UnityEngine
{
    // Unity's Renderer is a Component with its own enabled flag; here it is a Behaviour so that the
    // flag is read from assets, copied by Instantiate and followed by the player loop like any other.
    public class Renderer : Behaviour
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private int m_SortingLayerID;
        [NonSerialized] private bool _materialInstanced;
        [NonSerialized] private bool _visible;

        internal virtual string DefaultMaterialName { get { return "Default-Material"; } }

        public Material sharedMaterial
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                if (m_Materials[0] == null) m_Materials[0] = new Material((Material)null) { name = DefaultMaterialName };
                return m_Materials[0];
            }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                _materialInstanced = false;
            }
        }
        /// <summary>This renderer's own copy of its material, made from sharedMaterial on first use.</summary>
        public Material material
        {
            get
            {
                if (!_materialInstanced)
                {
                    Material source = sharedMaterial;
                    Material copy = new Material(source) { name = source.name + " (Instance)" };
                    m_Materials[0] = copy;
                    _materialInstanced = true;
                }
                return m_Materials[0];
            }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                _materialInstanced = true;
            }
        }
        public Material[] materials
        {
            // Only the first slot is replaced with its own copy before the array is cloned;
            // Unity's materials getter gives the renderer its own copies of all its materials,
            // while here slots after the first stay shared.
            get { if (m_Materials.Length > 0) { Material first = material; } return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); _materialInstanced = true; }
        }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

        /// <summary>Nothing is drawn, so the block is not kept.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }

        /// <summary>The world-space box around what this renderer would draw.</summary>
        public Bounds bounds { get { return ComputeBounds(); } }
        internal virtual Bounds ComputeBounds() { return new Bounds(transform.position, Vector3.zero); }

        /// <summary>True while live and its bounds overlap the view of a camera that renders its layer.</summary>
        public bool isVisible { get { return _live && !_destroyed && RenderWorld.AnyCameraSees(ComputeBounds(), gameObject.layer); } }

        internal static Bounds BoundsOfLocalBox(Transform t, Vector3 min, Vector3 max)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 first = m.MultiplyPoint3x4(min);
            Bounds b = new Bounds(first, Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            return b;
        }

        // ---- Visibility messages --------------------------------------------------------------

        internal void UpdateVisibility()
        {
            if (!RenderWorld.HasVisibilityReceiver(gameObject)) return;
            bool now = isVisible;
            if (now == _visible) return;
            _visible = now;
            Messages.Send(gameObject, now ? "OnBecameVisible" : "OnBecameInvisible", null);
        }

        internal override void EngineEnable() { RenderWorld.Ensure(); RenderWorld.Renderers.Add(this); }
        internal override void EngineDisable()
        {
            RenderWorld.Renderers.Remove(this);
            if (_visible)
            {
                _visible = false;
                Messages.Send(gameObject, "OnBecameInvisible", null);
            }
        }
        internal override void EngineDestroy() { RenderWorld.Renderers.Remove(this); }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        internal override string DefaultMaterialName { get { return "Sprites-Default"; } }

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; if (value != null) m_Size = value.bounds.size; }
        }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds ComputeBounds()
        {
            if (m_Sprite == null) return base.ComputeBounds();
            Bounds s = m_Sprite.bounds;
            return BoundsOfLocalBox(transform, s.min, s.max);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds ComputeBounds()
        {
            MeshFilter f = GetComponent<MeshFilter>();
            Mesh m = f == null ? null : f.sharedMesh;
            if (m == null) return base.ComputeBounds();
            Bounds b = m.bounds;
            return BoundsOfLocalBox(transform, b.min, b.max);
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        [NonSerialized] private bool _instanced;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; _instanced = false; } }
        /// <summary>This filter's own copy of its mesh, made from sharedMesh on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (!_instanced)
                {
                    Mesh copy = m_Mesh == null ? new Mesh() : m_Mesh.Copy();
                    copy.name = (m_Mesh == null ? "" : m_Mesh.name) + " Instance";
                    m_Mesh = copy;
                    _instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; _instanced = true; }
        }
    }

    /// <summary>Width and colour along a line or trail, kept by LineRenderer and TrailRenderer.</summary>
    [Serializable]
    internal class LineStyle
    {
        public AnimationCurve widthCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
        public float widthMultiplier = 1f;
        public Gradient colorGradient = new Gradient();

        public AnimationCurve WidthCurve
        {
            get { AnimationCurve c = new AnimationCurve(); c.CopyFrom(widthCurve); return c; }
            set { widthCurve = new AnimationCurve(); if (value != null) widthCurve.CopyFrom(value); }
        }
        public float StartWidth { get { return widthCurve.Evaluate(0f) * widthMultiplier; } set { SetWidths(value, EndWidth); } }
        public float EndWidth { get { return widthCurve.Evaluate(1f) * widthMultiplier; } set { SetWidths(StartWidth, value); } }
        private void SetWidths(float start, float end)
        {
            float m = widthMultiplier == 0f ? 1f : widthMultiplier;
            widthCurve = AnimationCurve.Linear(0f, start / m, 1f, end / m);
        }

        public Gradient ColorGradient { get { return CopyGradient(colorGradient); } set { colorGradient = CopyGradient(value); } }
        public Color StartColor { get { return colorGradient.Evaluate(0f); } set { SetColors(value, EndColor); } }
        public Color EndColor { get { return colorGradient.Evaluate(1f); } set { SetColors(StartColor, value); } }
        private void SetColors(Color start, Color end)
        {
            Gradient g = new Gradient();
            g.SetKeys(new[] { new GradientColorKey(start, 0f), new GradientColorKey(end, 1f) },
                      new[] { new GradientAlphaKey(start.a, 0f), new GradientAlphaKey(end.a, 1f) });
            colorGradient = g;
        }
        internal static Gradient CopyGradient(Gradient source)
        {
            Gradient g = new Gradient();
            if (source == null) return g;
            g.SetKeys(source.colorKeys, source.alphaKeys);
            g.mode = source.mode;
            return g;
        }

        public float MaxWidth
        {
            get
            {
                float w = 0f;
                for (int i = 0; i <= 10; i++) w = Math.Max(w, widthCurve.Evaluate(i / 10f));
                return w * Math.Abs(widthMultiplier);
            }
        }
    }

    /// <summary>The width and colour settings LineRenderer and TrailRenderer share (no such class in Unity: both carry these members).</summary>
    public abstract class LineStyleRenderer : Renderer
    {
        [SerializeField] internal LineStyle m_Style = new LineStyle();
        /// <summary>A copy of the width curve; assign it back to change the line.</summary>
        public AnimationCurve widthCurve { get { return m_Style.WidthCurve; } set { m_Style.WidthCurve = value; } }
        public float widthMultiplier { get { return m_Style.widthMultiplier; } set { m_Style.widthMultiplier = value; } }
        public float startWidth { get { return m_Style.StartWidth; } set { m_Style.StartWidth = value; } }
        public float endWidth { get { return m_Style.EndWidth; } set { m_Style.EndWidth = value; } }
        /// <summary>A copy of the colour gradient; assign it back to change the line.</summary>
        public Gradient colorGradient { get { return m_Style.ColorGradient; } set { m_Style.ColorGradient = value; } }
        public Color startColor { get { return m_Style.StartColor; } set { m_Style.StartColor = value; } }
        public Color endColor { get { return m_Style.EndColor; } set { m_Style.EndColor = value; } }
    }

    public class LineRenderer : LineStyleRenderer
    {
        [SerializeField] private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        [SerializeField] private bool m_UseWorldSpace = true;
        [SerializeField] private bool m_Loop;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Vector3[] p = m_Positions; Array.Resize(ref p, Math.Max(0, value)); m_Positions = p; }
        }
        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return m_Positions[index];
        }
        /// <summary>Sets the first positionCount points from the array; returns nothing, as Unity's.</summary>
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        }
        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Length);
            Array.Copy(m_Positions, positions, n);
            return n;
        }

        internal override Bounds ComputeBounds()
        {
            if (m_Positions.Length == 0) return base.ComputeBounds();
            Matrix4x4 m = transform.localToWorldMatrix;
            Bounds b = new Bounds(m_UseWorldSpace ? m_Positions[0] : m.MultiplyPoint3x4(m_Positions[0]), Vector3.zero);
            foreach (Vector3 p in m_Positions) b.Encapsulate(m_UseWorldSpace ? p : m.MultiplyPoint3x4(p));
            b.Expand(m_Style.MaxWidth);
            return b;
        }
    }

    /// <summary>A trail behind a moving object; no trail points are recorded, so its bounds sit at the object.</summary>
    public class TrailRenderer : LineStyleRenderer
    {
        [SerializeField] private float m_Time = 5f;
        [SerializeField] private bool m_Emitting = true;

        public float time { get { return m_Time; } set { m_Time = value; } }
        public bool emitting { get { return m_Emitting; } set { m_Emitting = value; } }
        /// <summary>
        /// Does nothing, since this stub records no trail points; in Unity, Clear removes all the
        /// points of the trail.
        /// </summary>
        public void Clear() { }

        internal override Bounds ComputeBounds()
        {
            Bounds b = new Bounds(transform.position, Vector3.zero);
            b.Expand(m_Style.MaxWidth);
            return b;
        }
    }

    /// <summary>The project's sorting layers: "Default" (id 0) and numbered layers after it.</summary>
    public struct SortingLayer
    {
        private static readonly SortingLayer[] _layers = MakeLayers();
        private int m_Id;
        private string m_Name;

        private static SortingLayer[] MakeLayers()
        {
            // Always 32 layers, "Default" then "Layer 1" to "Layer 31", with each id equal to its
            // index, so GetLayerValueFromID(5) is 5; in Unity the layers, their names and their
            // order come from the project's settings, a new project has only "Default", and ids
            // are unique numbers rather than positions.
            SortingLayer[] l = new SortingLayer[32];
            for (int i = 0; i < l.Length; i++) l[i] = new SortingLayer { m_Id = i, m_Name = i == 0 ? "Default" : "Layer " + i };
            return l;
        }

        public int id { get { return m_Id; } }
        public string name { get { return m_Name; } }
        public int value { get { return GetLayerValueFromID(m_Id); } }

        public static SortingLayer[] layers { get { return (SortingLayer[])_layers.Clone(); } }
        public static int GetLayerValueFromID(int id) { return Array.FindIndex(_layers, l => l.m_Id == id); }
    }
}
