// Stand-in for Unity's CullingGroup, BoundingSphere and CullingGroupEvent: each frame after LateUpdate the
// spheres are tested against the target camera's view and distance bands, and onStateChanged is raised
// for every sphere whose visibility or band changed.
using System;

namespace UnityEngine
{
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
        public BoundingSphere(Vector4 packedSphere) { position = new Vector3(packedSphere.x, packedSphere.y, packedSphere.z); radius = packedSphere.w; }
    }

    public struct CullingGroupEvent
    {
        private int m_Index;
        private bool m_IsVisible, m_WasVisible;
        private int m_CurrentDistance, m_PreviousDistance;

        internal CullingGroupEvent(int index, bool isVisible, bool wasVisible, int currentDistance, int previousDistance)
        {
            m_Index = index; m_IsVisible = isVisible; m_WasVisible = wasVisible; m_CurrentDistance = currentDistance; m_PreviousDistance = previousDistance;
        }

        public int index { get { return m_Index; } }
        public bool isVisible { get { return m_IsVisible; } }
        public bool wasVisible { get { return m_WasVisible; } }
        public bool hasBecomeVisible { get { return m_IsVisible && !m_WasVisible; } }
        public bool hasBecomeInvisible { get { return !m_IsVisible && m_WasVisible; } }
        public int currentDistance { get { return m_CurrentDistance; } }
        public int previousDistance { get { return m_PreviousDistance; } }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] _spheres = new BoundingSphere[0];
        private int _count;
        private bool[] _visible = new bool[0];
        private int[] _band = new int[0];
        private float[] _distances = new float[0];
        private Vector3 _referencePoint;
        private Transform _referenceTransform;
        private bool _disposed;

        public StateChanged onStateChanged { get; set; }
        public Camera targetCamera { get; set; }
        public bool enabled { get; set; } = true;

        public CullingGroup()
        {
            RenderWorld.Ensure();
            RenderWorld.Groups.Add(this);
        }

        public void Dispose()
        {
            _disposed = true;
            RenderWorld.Groups.Remove(this);
            onStateChanged = null;
            targetCamera = null;
        }

        /// <summary>Keeps the array itself, so later changes to its elements are seen; the count becomes its length.</summary>
        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            _spheres = array ?? new BoundingSphere[0];
            SetBoundingSphereCount(_spheres.Length);
        }
        public void SetBoundingSphereCount(int count)
        {
            _count = Math.Max(0, Math.Min(count, _spheres.Length));
            if (_visible.Length < _spheres.Length) { Array.Resize(ref _visible, _spheres.Length); Array.Resize(ref _band, _spheres.Length); }
        }
        public void EraseSwapBack(int index)
        {
            if (index < 0 || index >= _count) return;
            _count--;
            _spheres[index] = _spheres[_count];
            _visible[index] = _visible[_count];
            _band[index] = _band[_count];
        }

        public bool IsVisible(int index) { return index >= 0 && index < _count && _visible[index]; }
        public int GetDistance(int index) { return index >= 0 && index < _count ? _band[index] : 0; }
        public void SetBoundingDistances(float[] distances) { _distances = distances == null ? new float[0] : (float[])distances.Clone(); }
        public void SetDistanceReferencePoint(Vector3 point) { _referencePoint = point; _referenceTransform = null; }
        public void SetDistanceReferencePoint(Transform transform) { _referenceTransform = transform; }

        public int QueryIndices(bool visible, int[] result, int firstIndex) { return Query(visible, -1, result, firstIndex); }
        public int QueryIndices(int distanceIndex, int[] result, int firstIndex) { return Query(null, distanceIndex, result, firstIndex); }
        public int QueryIndices(bool visible, int distanceIndex, int[] result, int firstIndex) { return Query(visible, distanceIndex, result, firstIndex); }
        private int Query(bool? visible, int band, int[] result, int firstIndex)
        {
            int n = 0;
            for (int i = Math.Max(0, firstIndex); i < _count && n < result.Length; i++)
                if ((visible == null || _visible[i] == visible.Value) && (band < 0 || _band[i] == band)) result[n++] = i;
            return n;
        }

        internal void Update()
        {
            if (_disposed || !enabled) return;
            Camera cam = targetCamera;
            bool camLive = cam != null && cam._live;
            Vector3 reference = _referenceTransform != null ? _referenceTransform.position : _referencePoint;
            for (int i = 0; i < _count; i++)
            {
                BoundingSphere s = _spheres[i];
                bool vis = camLive && cam.Sees(s.position, s.radius);
                int band = _distances.Length;
                float d = Vector3.Distance(reference, s.position) - s.radius;
                for (int b = 0; b < _distances.Length; b++) if (d <= _distances[b]) { band = b; break; }
                if (_distances.Length == 0) band = 0;
                if (vis == _visible[i] && band == _band[i]) continue;
                CullingGroupEvent e = new CullingGroupEvent(i, vis, _visible[i], band, _band[i]);
                _visible[i] = vis;
                _band[i] = band;
                StateChanged handler = onStateChanged;
                if (handler != null)
                {
                    try { handler(e); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
                if (_disposed) return;
            }
        }
    }
}
