// Stand-in for Unity's Collider2D and its circle, box, polygon and edge shapes, placed in world space by their transform.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private Vector2 _offset;
        private bool _isTrigger;
        private float _density = 1f;

        [NonSerialized] internal int _worldIndex = -1;
        [NonSerialized] private Shape2D _shape;
        [NonSerialized] internal bool _shapeDirty = true;
        [NonSerialized] private Transform[] _chain;
        [NonSerialized] private Vector3[] _chainPos, _chainScale;
        [NonSerialized] private Quaternion[] _chainRot;
        [NonSerialized] private Rigidbody2D _body;
        [NonSerialized] private int _bodyVersion = -1;

        public Vector2 offset { get { return _offset; } set { _offset = value; _shapeDirty = true; } }
        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
        public float density { get { return _density; } set { _density = value; } }

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                if (ReferenceEquals(_gameObject, null)) return null;
                Refresh();
                return CachedBody;
            }
        }

        /// <summary>attachedRigidbody once the shape has been refreshed.</summary>
        internal Rigidbody2D CachedBody
        {
            get
            {
                if (_bodyVersion != PhysicsWorld.BodyVersion)
                {
                    _body = null;
                    for (Transform t = _gameObject._transform; !ReferenceEquals(t, null) && ReferenceEquals(_body, null); t = t._parent)
                        foreach (Component c in t.gameObject.ComponentList)
                            if (c is Rigidbody2D rb && !rb._destroyed) { _body = rb; break; }
                    _bodyVersion = PhysicsWorld.BodyVersion;
                }
                return _body;
            }
        }

        /// <summary>World-space bounds; empty while the collider is not live, as in Unity.</summary>
        public Bounds bounds
        {
            get
            {
                if (!_live || _destroyed) return new Bounds();
                Shape2D s = WorldShape;
                if (s.Count == 0) return new Bounds(transform.position, Vector3.zero);
                Vector2 c = (s.Min + s.Max) * 0.5f, size = s.Max - s.Min;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(size.x, size.y, 0f));
            }
        }

        /// <summary>Whether the two colliders were in contact (trigger or collision) at the last physics step.</summary>
        public bool IsTouching(Collider2D collider) { return PhysicsWorld.IsTouching(this, collider); }

        // ---- World shape ----------------------------------------------------------------------

        /// <summary>Adds this collider's shape, in world space, to s.</summary>
        internal abstract void BuildShape(Shape2D s, Matrix4x4 m, Vector3 lossyScale);

        internal Shape2D WorldShape { get { Refresh(); return _shape; } }

        private bool ChainValid()
        {
            Transform[] chain = _chain;
            if (chain == null) return false;
            int i = 0;
            for (Transform t = _gameObject._transform; !ReferenceEquals(t, null); t = t._parent, i++)
            {
                if (i >= chain.Length || !ReferenceEquals(chain[i], t)) return false;
                if (!t._localPosition.Equals(_chainPos[i]) || !t._localRotation.Equals(_chainRot[i]) || !t._localScale.Equals(_chainScale[i])) return false;
            }
            return i == chain.Length;
        }

        /// <summary>Rebuilds the cached world shape when the collider or any transform above it changed.</summary>
        private void Refresh()
        {
            if (!_shapeDirty && ChainValid()) return;
            Transform tr = _gameObject._transform;
            int n = 0;
            for (Transform t = tr; !ReferenceEquals(t, null); t = t._parent) n++;
            if (_chain == null || _chain.Length != n)
            {
                _chain = new Transform[n];
                _chainPos = new Vector3[n]; _chainScale = new Vector3[n]; _chainRot = new Quaternion[n];
            }
            int i = 0;
            for (Transform t = tr; !ReferenceEquals(t, null); t = t._parent, i++)
            {
                _chain[i] = t; _chainPos[i] = t._localPosition; _chainScale[i] = t._localScale; _chainRot[i] = t._localRotation;
            }
            if (_shape == null) _shape = new Shape2D();
            _shape.Clear();
            BuildShape(_shape, tr.localToWorldMatrix, tr.lossyScale);
            _shape.Finish();
            _shapeDirty = false;
            _bodyVersion = -1;
        }

        internal static Vector2 Apply(Matrix4x4 m, Vector2 p) { return m.MultiplyPoint3x4(new Vector3(p.x, p.y, 0f)); }

        internal static Vector2[] Apply(Matrix4x4 m, Vector2[] pts, Vector2 offset)
        {
            Vector2[] r = new Vector2[pts.Length];
            for (int i = 0; i < pts.Length; i++) r[i] = Apply(m, pts[i] + offset);
            return r;
        }

        // ---- Registration ---------------------------------------------------------------------

        internal override void EngineEnable() { PhysicsWorld.AddCollider(this); }
        internal override void EngineDisable() { PhysicsWorld.RemoveCollider(this); }
        internal override void EngineDestroy() { PhysicsWorld.RemoveCollider(this); }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        private float _radius = 0.5f;

        public float radius { get { return _radius; } set { _radius = value; _shapeDirty = true; } }

        internal override void BuildShape(Shape2D s, Matrix4x4 m, Vector3 lossyScale)
        {
            Vector2 c = Apply(m, offset);
            s.Add(c, c);
            s.Radius = Math.Abs(_radius) * Math.Max(Math.Abs(lossyScale.x), Math.Abs(lossyScale.y));
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        private Vector2 _size = Vector2.one;

        public Vector2 size { get { return _size; } set { _size = value; _shapeDirty = true; } }

        internal override void BuildShape(Shape2D s, Matrix4x4 m, Vector3 lossyScale)
        {
            Vector2 h = _size * 0.5f, o = offset;
            s.AddLoop(new[]
            {
                Apply(m, o + new Vector2(-h.x, -h.y)), Apply(m, o + new Vector2(h.x, -h.y)),
                Apply(m, o + new Vector2(h.x, h.y)), Apply(m, o + new Vector2(-h.x, h.y))
            });
            s.Closed = true;
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        // Each path is one closed polygon; a new collider holds a pentagon, as Unity's default shape.
        private Vector2[][] _paths = { DefaultPath() };

        private static Vector2[] DefaultPath()
        {
            Vector2[] p = new Vector2[5];
            for (int i = 0; i < 5; i++)
            {
                float a = Mathf.PI * 0.5f + i * Mathf.PI * 2f / 5f;
                p[i] = new Vector2(Mathf.Cos(a) * 0.5f, Mathf.Sin(a) * 0.5f);
            }
            return p;
        }

        public int pathCount
        {
            get { return _paths.Length; }
            set
            {
                int n = Math.Max(0, value);
                int old = _paths.Length;
                Array.Resize(ref _paths, n);
                for (int i = old; i < n; i++) _paths[i] = new Vector2[0];
                _shapeDirty = true;
            }
        }

        /// <summary>The first path.</summary>
        public Vector2[] points
        {
            get { return _paths.Length == 0 ? new Vector2[0] : (Vector2[])_paths[0].Clone(); }
            set { _paths = new[] { value == null ? new Vector2[0] : (Vector2[])value.Clone() }; _shapeDirty = true; }
        }

        public Vector2[] GetPath(int index)
        {
            if (index < 0 || index >= _paths.Length) throw new ArgumentOutOfRangeException("index", "Path " + index + " does not exist.");
            return (Vector2[])_paths[index].Clone();
        }

        public void SetPath(int index, Vector2[] points)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index");
            if (points == null) throw new ArgumentNullException("points");
            if (index >= _paths.Length) pathCount = index + 1;
            _paths[index] = (Vector2[])points.Clone();
            _shapeDirty = true;
        }

        internal override void BuildShape(Shape2D s, Matrix4x4 m, Vector3 lossyScale)
        {
            foreach (Vector2[] path in _paths)
                if (path != null && path.Length > 0) s.AddLoop(Apply(m, path, offset));
            s.Closed = true;
        }
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        private Vector2[] _points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get { return (Vector2[])_points.Clone(); }
            set { _points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); _shapeDirty = true; }
        }

        /// <summary>
        /// The chain has no thickness here; Unity's EdgeCollider2D can widen it with edgeRadius,
        /// which this stub does not have.
        /// </summary>
        internal override void BuildShape(Shape2D s, Matrix4x4 m, Vector3 lossyScale)
        {
            s.AddChain(Apply(m, _points, offset));
        }
    }
}
