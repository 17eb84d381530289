namespace Pathfinding {
	/** Current state of a path.
	 */
	public enum PathState {
		/** The path has been created */
		Created = 0,

		/** The path is waiting to be calculated */
		PathQueue = 1,

		/** There is an active thread calculating the path */
		Processing = 2,

		/** Path is in the queue waiting to be returned (i.e the callback to be called) */
		ReturnQueue = 3,

		/** Path has been returned, this is the only state when the callback is called and after it has been called */
		Returned = 4,
	}
}

namespace Pathfinding {
	/** Determines how the graph debugging is done */
	public enum GraphDebugMode {
		/// <summary>
		/// G, H and F are the A* cost terms, where F equals G plus H; Areas is 0.
		/// </summary>
		Areas, G, H, F, Penalty, Connections, Tags
	}
}
