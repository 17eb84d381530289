// Stand-in for Unity's Physics2D queries (raycasts, circle casts, overlaps) and its settings (every layer collides with every other), and RaycastHit2D.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        private Vector2 m_Centroid, m_Point, m_Normal;
        private float m_Distance, m_Fraction;
        private Collider2D m_Collider;

        internal RaycastHit2D(Collider2D collider, Vector2 centroid, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            m_Collider = collider; m_Centroid = centroid; m_Point = point; m_Normal = normal; m_Distance = distance; m_Fraction = fraction;
        }

        public Vector2 centroid { get { return m_Centroid; } }
        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public float fraction { get { return m_Fraction; } }
        public Collider2D collider { get { return m_Collider; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get
            {
                Rigidbody2D rb = rigidbody;
                return rb != null ? rb.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;

        // ---- Layer collision matrix -----------------------------------------------------------

        private static void CheckLayer(int layer)
        {
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException("layer", "Layer numbers must be between 0 and 31.");
        }

        /// <summary>The layers that the given layer collides with: all of them, as no layer pair is ignored.</summary>
        public static int GetLayerCollisionMask(int layer) { CheckLayer(layer); return AllLayers; }

        // ---- Casts ----------------------------------------------------------------------------

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            // Every query in this class ignores minDepth and maxDepth, so colliders at any z can
            // be returned. Unity only returns colliders whose z lies within that range.
            return First(Cast(origin, 0f, direction, distance, layerMask));
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Cast(origin, 0f, direction, distance, layerMask).ToArray();
        }
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Fill(Cast(origin, 0f, direction, distance, layerMask), results);
        }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return First(Cast(origin, radius, direction, distance, layerMask));
        }
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Cast(origin, radius, direction, distance, layerMask).ToArray();
        }
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Fill(Cast(origin, radius, direction, distance, layerMask), results);
        }

        private static RaycastHit2D First(List<RaycastHit2D> hits) { return hits.Count > 0 ? hits[0] : new RaycastHit2D(); }

        private static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        /// <summary>Sweeps a circle (radius 0: a ray) and returns every collider hit, nearest first.</summary>
        private static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            if (float.IsNaN(distance) || distance < 0f) distance = 0f;
            radius = Math.Max(radius, 0f);
            Vector2 dir = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            Vector2 end = new Vector2(dir.x == 0f ? origin.x : origin.x + dir.x * distance, dir.y == 0f ? origin.y : origin.y + dir.y * distance);
            Vector2 min = Vector2.Min(origin, end) - new Vector2(radius, radius);
            Vector2 max = Vector2.Max(origin, end) + new Vector2(radius, radius);
            foreach (Collider2D c in PhysicsWorld.Colliders)
            {
                Shape2D s = PhysicsWorld.Queryable(c, layerMask, min, max);
                if (s == null) continue;
                bool start = radius > 0f ? s.OverlapsCircle(origin, radius) : s.Contains(origin);
                if (start)
                {
                    if (!queriesStartInColliders) continue;
                    Vector2 p = radius > 0f && !s.Contains(origin) ? s.ClosestSurfacePoint(origin) : origin;
                    Vector2 n = dir.sqrMagnitude > 0f ? -dir : (origin - p).normalized;
                    hits.Add(new RaycastHit2D(c, origin, p, n, 0f, 0f));
                    continue;
                }
                float t; Vector2 point, normal;
                if (s.Cast(origin, dir, distance, radius, out t, out point, out normal))
                {
                    float fraction = distance > 0f && !float.IsInfinity(distance) ? t / distance : 0f;
                    hits.Add(new RaycastHit2D(c, origin + dir * t, point, normal, t, fraction));
                }
            }
            if (hits.Count > 1) hits = hits.OrderBy(h => h.distance).ToList();
            return hits;
        }

        // ---- Overlaps -------------------------------------------------------------------------

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Lowest(OverlapCircleList(point, radius, layerMask));
        }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return OverlapCircleList(point, radius, layerMask).ToArray();
        }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Fill(OverlapCircleList(point, radius, layerMask), results);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Lowest(OverlapPointList(point, layerMask));
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return OverlapPointList(point, layerMask).ToArray();
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Lowest(OverlapBoxList(point, size, angle, layerMask));
        }
        public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Fill(OverlapBoxList(point, size, angle, layerMask), results);
        }

        /// <summary>Of several colliders, the one with the lowest z, as Unity's single-result overlaps return.</summary>
        private static Collider2D Lowest(List<Collider2D> found)
        {
            if (found.Count == 0) return null;
            Collider2D best = found[0];
            float z = best.transform.position.z;
            for (int i = 1; i < found.Count; i++)
            {
                float zi = found[i].transform.position.z;
                if (zi < z) { z = zi; best = found[i]; }
            }
            return best;
        }

        private static List<Collider2D> OverlapCircleList(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            radius = Math.Max(radius, 0f);
            Vector2 e = new Vector2(radius, radius);
            foreach (Collider2D c in PhysicsWorld.Colliders)
            {
                Shape2D s = PhysicsWorld.Queryable(c, layerMask, point - e, point + e);
                if (s != null && s.OverlapsCircle(point, radius)) found.Add(c);
            }
            return found;
        }

        private static List<Collider2D> OverlapPointList(Vector2 point, int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in PhysicsWorld.Colliders)
            {
                Shape2D s = PhysicsWorld.Queryable(c, layerMask, point, point);
                if (s != null && s.Contains(point)) found.Add(c);
            }
            return found;
        }

        private static readonly Shape2D _box = new Shape2D();

        private static List<Collider2D> OverlapBoxList(Vector2 point, Vector2 size, float angle, int layerMask)
        {
            Vector2 h = new Vector2(Math.Abs(size.x), Math.Abs(size.y)) * 0.5f;
            float rad = angle * Mathf.Deg2Rad, cs = Mathf.Cos(rad), sn = Mathf.Sin(rad);
            Vector2 ux = new Vector2(cs, sn) * h.x, uy = new Vector2(-sn, cs) * h.y;
            _box.Clear();
            _box.AddLoop(new[] { point - ux - uy, point + ux - uy, point + ux + uy, point - ux + uy });
            _box.Closed = true;
            _box.Finish();
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in PhysicsWorld.Colliders)
            {
                Shape2D s = PhysicsWorld.Queryable(c, layerMask, _box.Min, _box.Max);
                if (s != null && Shape2D.Overlaps(_box, s)) found.Add(c);
            }
            return found;
        }
    }
}
