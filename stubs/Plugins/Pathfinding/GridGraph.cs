// Stand-in for the A* Pathfinding Project's NavGraph, GridGraph and GraphCollision: a grid of nodes whose walkability comes from Physics2D.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    [Serializable]
    public abstract class NavGraph
    {
    }

    /// <summary>Collision settings: a node is unwalkable when a collider in mask overlaps it (a circle of diameter * nodeSize, or a point for Ray).</summary>
    [Serializable]
    public class GraphCollision
    {
        public bool collisionCheck = true;
        public ColliderType type = ColliderType.Capsule;
        public float diameter = 1f;
        public LayerMask mask;
        /// <summary>Kept for the asset; the stand-in always checks with Physics2D.</summary>
        public bool use2D = true;
    }

    /// <summary>
    /// A width x depth grid of square nodes of nodeSize, centred on center and turned by rotation
    /// (euler angles; graph x and z are the grid's axes, y its height, so (-90, 0, 0) lays the grid
    /// in the world's XY plane). Scanning records the layout it used; the nodes keep it until the next scan.
    /// </summary>
    [Serializable]
    public class GridGraph : NavGraph
    {
        public int width = 100;
        public int depth = 100;
        public float nodeSize = 1f;
        public Vector3 center;
        public Vector3 rotation;
        public Vector2 unclampedSize = new Vector2(100, 100);
        public NumNeighbours neighbours = NumNeighbours.Eight;
        public bool cutCorners = true;
        public GraphCollision collision = new GraphCollision();

        [NonSerialized] public GridNode[] nodes;
        [NonSerialized] private Layout _layout;

        public int Width { get { return width; } set { width = value; } }
        public int Depth { get { return depth; } set { depth = value; } }

        private struct Layout
        {
            public int w, d;
            public float s;
            public Vector3 c;
            public Quaternion r, inv;

            public Vector3 ToWorld(float gx, float gz, float h) { return c + r * new Vector3((gx - w * 0.5f) * s, h, (gz - d * 0.5f) * s); }

            public Vector3 ToGraph(Vector3 p)
            {
                Vector3 l = inv * (p - c);
                return new Vector3(l.x / s + w * 0.5f, l.y, l.z / s + d * 0.5f);
            }
        }

        public void UpdateSizeFromWidthDepth()
        {
            width = Math.Max(width, 1);
            depth = Math.Max(depth, 1);
            unclampedSize = new Vector2(width, depth) * nodeSize;
        }

        /// <summary>Builds the nodes row by row (one progress step per row); they replace the old nodes at the end.</summary>
        internal IEnumerable<Progress> ScanInternal()
        {
            Quaternion r = Quaternion.Euler(rotation);
            Layout l = new Layout { w = Math.Max(width, 0), d = Math.Max(depth, 0), s = nodeSize > 0 ? nodeSize : 1f, c = center, r = r, inv = Quaternion.Inverse(r) };
            GridNode[] built = new GridNode[l.w * l.d];
            for (int z = 0; z < l.d; z++)
            {
                for (int x = 0; x < l.w; x++)
                {
                    GridNode n = new GridNode { graph = this, NodeIndex = z * l.w + x, XCoordinateInGrid = x, ZCoordinateInGrid = z };
                    Vector3 p = l.ToWorld(x + 0.5f, z + 0.5f, 0f);
                    n.position = (Int3)p;
                    n.Walkable = IsClear(p, l.s);
                    built[n.NodeIndex] = n;
                }
                yield return new Progress((z + 1f) / (l.d + 1f), "Scanning grid row " + (z + 1) + " of " + l.d);
            }
            _layout = l;
            nodes = built;
        }

        private bool IsClear(Vector3 p, float s)
        {
            if (!collision.collisionCheck) return true;
            if (collision.type == ColliderType.Ray) return Physics2D.OverlapPoint(p, collision.mask) == null;
            return Physics2D.OverlapCircle(p, collision.diameter * s * 0.5f, collision.mask) == null;
        }

        /// <summary>Re-checks the node's position and walkability at grid cell (x, z).</summary>
        public void UpdateNodePositionCollision(GridNode node, int x, int z, bool resetPenalty = true)
        {
            Vector3 p = _layout.ToWorld(x + 0.5f, z + 0.5f, 0f);
            node.position = (Int3)p;
            node.Walkable = IsClear(p, _layout.s);
            if (resetPenalty) node.Penalty = 0;
        }

        public Int3 GraphPointToWorld(int x, int z, float height)
        {
            return (Int3)_layout.ToWorld(x + 0.5f, z + 0.5f, height);
        }

        public List<GraphNode> GetNodesInArea(Bounds bounds)
        {
            List<GraphNode> result = new List<GraphNode>();
            int x0, z0, x1, z1;
            if (nodes == null || !CellsIn(bounds, 0, out x0, out z0, out x1, out z1)) return result;
            for (int z = z0; z <= z1; z++)
                for (int x = x0; x <= x1; x++) result.Add(nodes[z * _layout.w + x]);
            return result;
        }

        /// <summary>The cells whose centres lie in the bounds' footprint on the grid, grown by pad cells, clamped to the grid.</summary>
        private bool CellsIn(Bounds b, int pad, out int x0, out int z0, out int x1, out int z1)
        {
            float minX = float.MaxValue, minZ = float.MaxValue, maxX = float.MinValue, maxZ = float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z);
                Vector3 g = _layout.ToGraph(corner);
                minX = Math.Min(minX, g.x); maxX = Math.Max(maxX, g.x);
                minZ = Math.Min(minZ, g.z); maxZ = Math.Max(maxZ, g.z);
            }
            x0 = Math.Max(Mathf.CeilToInt(minX - 0.5f) - pad, 0);
            z0 = Math.Max(Mathf.CeilToInt(minZ - 0.5f) - pad, 0);
            x1 = Math.Min(Mathf.FloorToInt(maxX - 0.5f) + pad, _layout.w - 1);
            z1 = Math.Min(Mathf.FloorToInt(maxZ - 0.5f) + pad, _layout.d - 1);
            return x0 <= x1 && z0 <= z1;
        }

        /// <summary>Applies a graph update: physics re-checks the nodes in the bounds and those within the collision radius of them.</summary>
        internal void UpdateArea(GraphUpdateObject o)
        {
            if (nodes == null) return;
            int x0, z0, x1, z1;
            if (CellsIn(o.bounds, Mathf.CeilToInt(collision.diameter * 0.5f), out x0, out z0, out x1, out z1))
                for (int z = z0; z <= z1; z++)
                    for (int x = x0; x <= x1; x++) UpdateNodePositionCollision(nodes[z * _layout.w + x], x, z, false);
        }

        /// <summary>The walkable node closest to a world point, searched in growing rings around its cell.</summary>
        internal GridNode NearestWalkable(Vector3 point)
        {
            if (nodes == null || nodes.Length == 0) return null;
            Vector3 g = _layout.ToGraph(point);
            int cx = Mathf.Clamp(Mathf.FloorToInt(g.x), 0, _layout.w - 1), cz = Mathf.Clamp(Mathf.FloorToInt(g.z), 0, _layout.d - 1);
            GridNode best = null;
            float bestSqr = float.MaxValue;
            int maxR = Math.Max(_layout.w, _layout.d);
            for (int r = 0; r <= maxR; r++)
            {
                if (best != null && (r - 0.5f) * _layout.s > Math.Sqrt(bestSqr)) break;
                for (int dz = -r; dz <= r; dz++)
                {
                    int z = cz + dz;
                    if (z < 0 || z >= _layout.d) continue;
                    int step = dz == -r || dz == r ? 1 : 2 * r;
                    for (int dx = -r; dx <= r; dx += step)
                    {
                        int x = cx + dx;
                        if (x < 0 || x >= _layout.w) continue;
                        GridNode n = nodes[z * _layout.w + x];
                        if (!n.Walkable) continue;
                        float sqr = ((Vector3)n.position - point).sqrMagnitude;
                        if (sqr < bestSqr) { bestSqr = sqr; best = n; }
                    }
                }
            }
            return best;
        }

        // Straight directions 0..3, then diagonal i + 4 between straight i and i + 1.
        private static readonly int[] DX = { 0, 1, 0, -1, 1, 1, -1, -1 };
        private static readonly int[] DZ = { -1, 0, 1, 0, -1, 1, 1, -1 };

        /// <summary>Fills buffer with the walkable neighbours of n (4 or 8; with 8, a diagonal needs both adjacent straight neighbours walkable, or one with cutCorners); returns the count.</summary>
        internal int Neighbours(GridNode n, GridNode[] buffer)
        {
            int count = 0;
            int open = 0;
            for (int i = 0; i < 8; i++)
            {
                if (i >= 4)
                {
                    if (neighbours != NumNeighbours.Eight) break;
                    bool a = (open & 1 << (i - 4)) != 0, b = (open & 1 << ((i - 3) & 3)) != 0;
                    if (!(cutCorners ? a || b : a && b)) continue;
                }
                int x = n.XCoordinateInGrid + DX[i], z = n.ZCoordinateInGrid + DZ[i];
                if (x < 0 || z < 0 || x >= _layout.w || z >= _layout.d) continue;
                GridNode m = nodes[z * _layout.w + x];
                if (!m.Walkable) continue;
                if (i < 4) open |= 1 << i;
                buffer[count++] = m;
            }
            return count;
        }
    }
}
