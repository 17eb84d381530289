/*
 * Graphs update regions from a GraphUpdateObject, with an init step and a query returning the
 * threading mode.
 */
namespace Pathfinding {
	public interface IUpdatableGraph {
		void UpdateArea (GraphUpdateObject o);
		void UpdateAreaInit (GraphUpdateObject o);
		GraphUpdateThreading CanUpdateAsync (GraphUpdateObject o);
	}
}
