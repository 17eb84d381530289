namespace Pathfinding {
	/** State of a path (as in it's time-space-state, not memory state).
	 *
	 * \see Pathfinding.Path.CompleteState
	 */
	public enum PathCompleteState {
		/** The path has not yet been calculated */
		NotCalculated,
		/** The path could not find a valid target or no valid target at all was found */
		Error,

		/** The path has been successfully calculated */
		Complete,
		/** The path is a partial path and did not reach the specified target */
		Partial
	}
}
