using Pathfinding;

namespace Pathfinding.Voxels {
	/** Temporary structure to hold a contour.
	 * A contour is a fairly flat surface in the voxelized graph.
	 * \see http://en.wikipedia.org/wiki/Contour_line
	 */
	public struct VoxelContour {
		/** Number of vertices */
		public int nverts;

		/** Vertex coordinates, every 4th coordinate is padding */
		public int[] verts;

		/** Raw vertex coordinates, every 4th coordinate is padding */
		public int[] rverts;

		/** Region which the contour belongs to */
		public int reg;

		/** Area ID which the contour belongs to */
		public int area;
	}
}
