using Pathfinding;
using Pathfinding.Util;

namespace Pathfinding.Voxels {
	/** Temporary structure to hold a mesh */
	public struct VoxelMesh {
		/// <summary>
		/// Vertex positions are integer Int3 values; tris holds indices into verts.
		/// </summary>
		public Int3[] verts;
		public int[] tris;
	}
}
