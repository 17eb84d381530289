// Stand-in for the A* Pathfinding Project's graph nodes and small graph structs: GraphNode, GridNode, GraphHitInfo, GraphUpdateObject, Progress.
using UnityEngine;

namespace Pathfinding
{
    public abstract class GraphNode
    {
        /// <summary>World position of the node's centre (Int3 units).</summary>
        public Int3 position;
        public bool Walkable = true;
        public uint Penalty;
        /// <summary>Index of the node within its graph, used by the search's per-node arrays.</summary>
        public int NodeIndex { get; internal set; }
    }

    public class GridNode : GraphNode
    {
        internal GridGraph graph;
        public int XCoordinateInGrid { get; internal set; }
        public int ZCoordinateInGrid { get; internal set; }
    }

    public struct GraphHitInfo
    {
        public Vector3 origin;
        public Vector3 point;
        public GraphNode node;
    }

    /// <summary>An area of the graphs to recalculate: nodes in bounds get their walkability re-checked with physics.</summary>
    public class GraphUpdateObject
    {
        public Bounds bounds;

        public GraphUpdateObject(Bounds b) { bounds = b; }
    }

    /// <summary>Scan progress: a fraction from 0 to 1 and what is being done.</summary>
    public struct Progress
    {
        public readonly float progress;
        public readonly string description;

        public Progress(float progress, string description) { this.progress = progress; this.description = description; }

        public override string ToString() { return progress.ToString("0.0") + " " + description; }
    }
}
