/*
 * Navmesh graphs hand their nodes to a bool-returning GraphNodeDelegateCancelable.
 */
using UnityEngine;
using Pathfinding;

namespace Pathfinding
{
	public interface INavmesh {
		void GetNodes (GraphNodeDelegateCancelable del);
	}
}
