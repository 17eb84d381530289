namespace Pathfinding {
	/** Determines from what direction the Height Testing will be done */
	public enum RayDirection {
		/// <summary>
		/// Up is 0, Down 1, Both 2 in declaration order.
		/// </summary>
		Up,
		Down,
		Both
	}
}
