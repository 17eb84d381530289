// Stand-in for the A* Pathfinding Project's AstarPath component and AstarData: scans the grid, applies graph updates and runs A* on queued paths.
using System;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

namespace Pathfinding
{
    /// <summary>The graphs of an AstarPath object; this stand-in holds one grid graph.</summary>
    [Serializable]
    public class AstarData
    {
        public GridGraph gridGraph = new GridGraph();
    }
}

/// <summary>
/// The pathfinding system. Paths given to StartPath are calculated in this component's next Update
/// (so StartPath returns before the callback runs, as with the library's threads); graph updates are
/// applied in the next Update or at FlushGraphUpdates.
/// </summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public AstarData data = new AstarData();
    public AstarData astarData { get { return data; } }

    private readonly List<Path> _pathQueue = new List<Path>();
    private readonly Queue<GraphUpdateObject> _updateQueue = new Queue<GraphUpdateObject>();

    // Per-node search state, reused between searches: a node's entries are valid when its stamp is the current search's.
    private int[] _stamp = new int[0];
    private float[] _g = new float[0];
    private int[] _parent = new int[0];
    private bool[] _closed = new bool[0];
    private int _search;
    private readonly GridNode[] _buffer = new GridNode[8];

    private void Awake() { active = this; }

    private void OnDestroy()
    {
        if (active == this) active = null;
    }

    private void Update()
    {
        FlushGraphUpdates();
        if (_pathQueue.Count == 0) return;
        Path[] batch = _pathQueue.ToArray();
        _pathQueue.Clear();
        foreach (Path p in batch)
        {
            Calculate(p);
            try
            {
                if (p.callback != null) p.callback(p);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    /// <summary>Scans the graph; each item is one step of the scan. The new nodes replace the old ones when the loop ends.</summary>
    public IEnumerable<Progress> ScanLoop()
    {
        if (data.gridGraph != null)
            foreach (Progress p in data.gridGraph.ScanInternal()) yield return p;
        yield return new Progress(1f, "Done");
    }

    public void UpdateGraphs(Bounds bounds) { UpdateGraphs(new GraphUpdateObject(bounds)); }

    public void UpdateGraphs(GraphUpdateObject ob) { _updateQueue.Enqueue(ob); }

    /// <summary>Applies every queued graph update now.</summary>
    public void FlushGraphUpdates()
    {
        while (_updateQueue.Count > 0)
        {
            GraphUpdateObject o = _updateQueue.Dequeue();
            if (data.gridGraph != null) data.gridGraph.UpdateArea(o);
        }
    }

    /// <summary>Queues a path; it is calculated and its callback called in the next Update of the active AstarPath.</summary>
    public static void StartPath(Path p, bool pushToFront = false)
    {
        if (active == null)
        {
            Debug.LogError("There is no AstarPath object in the scene or it has not been initialized yet");
            return;
        }
        if (p.CompleteState != PathCompleteState.NotCalculated) throw new Exception("The path has already been started");
        if (pushToFront) active._pathQueue.Insert(0, p);
        else active._pathQueue.Add(p);
    }

    private void Calculate(Path path)
    {
        ABPath p = path as ABPath;
        GridGraph graph = data.gridGraph;
        if (p == null) { path.Fail("Only ABPath is supported"); return; }
        p.startNode = graph == null ? null : graph.NearestWalkable(p.originalStartPoint);
        if (p.startNode == null) { p.Fail("Couldn't find a close node to the start point"); return; }
        p.endNode = graph.NearestWalkable(p.originalEndPoint);
        if (p.endNode == null) { p.Fail("Couldn't find a close node to the end point"); return; }
        p.startPoint = (Vector3)p.startNode.position;
        p.endPoint = (Vector3)p.endNode.position;

        int count = graph.nodes.Length;
        if (_stamp.Length != count)
        {
            _stamp = new int[count]; _g = new float[count]; _parent = new int[count]; _closed = new bool[count];
            _search = 0;
        }
        _search++;
        GridNode start = (GridNode)p.startNode, end = (GridNode)p.endNode;
        // Ordered by f = g + h, h the straight (Euclidean) distance to the end node.
        PriorityQueue<GridNode, float> open = new PriorityQueue<GridNode, float>();
        Visit(start.NodeIndex, 0f, -1);
        open.Enqueue(start, (end.position - start.position).costMagnitude);
        bool found = false;
        GridNode current;
        while (open.TryDequeue(out current, out _))
        {
            int ci = current.NodeIndex;
            if (_closed[ci]) continue;
            _closed[ci] = true;
            if (current == end) { found = true; break; }
            int n = graph.Neighbours(current, _buffer);
            for (int i = 0; i < n; i++)
            {
                GridNode m = _buffer[i];
                int mi = m.NodeIndex;
                float g = _g[ci] + (m.position - current.position).costMagnitude + m.Penalty;
                if (_stamp[mi] == _search && (_closed[mi] || _g[mi] <= g)) continue;
                Visit(mi, g, ci);
                open.Enqueue(m, g + (end.position - m.position).costMagnitude);
            }
        }
        if (!found) { p.Fail("Searched whole area but could not find target"); return; }

        for (int i = end.NodeIndex; i >= 0; i = _parent[i]) p.path.Add(graph.nodes[i]);
        p.path.Reverse();
        foreach (GraphNode node in p.path) p.vectorPath.Add((Vector3)node.position);
        // As the library's start/end modifier does: the path begins and ends at the requested points.
        p.vectorPath[0] = p.originalStartPoint;
        if (p.vectorPath.Count == 1) p.vectorPath.Add(p.originalEndPoint);
        else p.vectorPath[p.vectorPath.Count - 1] = p.originalEndPoint;
        p.CompleteState = PathCompleteState.Complete;
    }

    private void Visit(int index, float g, int parent)
    {
        if (_stamp[index] != _search) { _stamp[index] = _search; _closed[index] = false; }
        _g[index] = g;
        _parent[index] = parent;
    }
}
