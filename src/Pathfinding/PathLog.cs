namespace Pathfinding {
	/** Determines the level of logging.
	 */
	public enum PathLog {
		/** No logging messages are sent */
		None,
		/// <summary>
		/// Normal is 1, between None at 0 and Heavy at 2.
		/// </summary>
		Normal,
		/** Prints a lot of info about what is happening. */
		Heavy,
		InGame,
		/** Only errors are logged. */
		OnlyErrors
	}
}
