namespace Pathfinding.Util {
	/** Interface for objects that can be pooled.
	  */
	public interface IAstarPooledObject {
		/** Called when the object is returned to the pool */
		void OnEnterPool ();
	}
}
