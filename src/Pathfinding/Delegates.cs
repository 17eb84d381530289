/*
 * Callback signatures for graph and path events: a node visitor, a variant of it that returns
 * bool, and graph, finished path, scan and scan progress callbacks.
 */
namespace Pathfinding {
	public delegate void GraphNodeDelegate (GraphNode node);
	public delegate bool GraphNodeDelegateCancelable (GraphNode node);
	public delegate void OnGraphDelegate (NavGraph graph);
	public delegate void OnPathDelegate (Path p);
	public delegate void OnScanDelegate (AstarPath script);
	public delegate void OnScanStatus (Progress progress);
}
