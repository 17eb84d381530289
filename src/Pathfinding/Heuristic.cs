namespace Pathfinding
{
	/** Heuristic to use for pathfinding.
	 * \ingroup pathfinders
	 */
	public enum Heuristic
	{
		/** Manhattan distance, works for 4-connected graphs, but is weighted for diagonals */
		Manhattan,
		/** Diagonal Manhattan distance, works for 4 and 8-connected graphs, not for any other. But is slightly weighted for diagonals */
		DiagonalManhattan,
		/** Euclidean distance, works for any graph type */
		Euclidean,
		/** Use breadth-first search to explore all nodes around the start point to the specified radius. Or to find a target. The heuristic scale is discarded when using this setting. */
		None
	}
}
