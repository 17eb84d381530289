using UnityEngine;

namespace Pathfinding.RVO {
	/** A struct representing a 2D line. */
	public struct Line {
		/** A point on the line. */
		public Vector2 point;
		/** The direction of the line. This is a normalized vector. */
		public Vector2 dir;
	}
}
