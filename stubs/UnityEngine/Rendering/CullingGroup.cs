// Stand-in for Unity's CullingGroup, BoundingSphere and CullingGroupEvent: each frame after LateUpdate the
// spheres are tested against the target camera's view, and onStateChanged is raised for every sphere
// whose visibility changed.
using System;

namespace UnityEngine
{
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
    }

    /// <summary>
    /// Unity's CullingGroupEvent also carries index, wasVisible, hasBecomeVisible,
    /// hasBecomeInvisible and distance values. This stub's event carries only the new visibility,
    /// so a handler cannot tell which sphere changed.
    /// </summary>
    public struct CullingGroupEvent
    {
        private bool m_IsVisible;

        internal CullingGroupEvent(bool isVisible) { m_IsVisible = isVisible; }

        public bool isVisible { get { return m_IsVisible; } }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] _spheres = new BoundingSphere[0];
        private int _count;
        private bool[] _visible = new bool[0];
        private bool _disposed;

        public StateChanged onStateChanged { get; set; }
        public Camera targetCamera { get; set; }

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
            if (_visible.Length < _spheres.Length) Array.Resize(ref _visible, _spheres.Length);
        }

        internal void Update()
        {
            if (_disposed) return;
            Camera cam = targetCamera;
            bool camLive = cam != null && cam._live;
            for (int i = 0; i < _count; i++)
            {
                BoundingSphere s = _spheres[i];
                bool vis = camLive && cam.Sees(s.position, s.radius);
                if (vis == _visible[i]) continue;
                CullingGroupEvent e = new CullingGroupEvent(vis);
                _visible[i] = vis;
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
