/*
 * Neighbour counts per node; Six is declared last, so its int is 2.
 */
using Pathfinding;

namespace Pathfinding {
	public enum NumNeighbours {
		Four,
		Eight,
		Six,
	}
}
