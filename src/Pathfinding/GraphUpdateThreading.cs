namespace Pathfinding
{
	/** Makes it possible to choose multithreading/thread options for some graphs by specifying a GraphUpdateThreading value.
	 * \astarpro */
	public enum GraphUpdateThreading
	{
		/** All operations will run on the unity thread */
		UnityThread		= 0,
		/** All operations run on a graph update thread */
		SeparateThread	= 1,
		/// <summary>
		/// Value 2 pairs a separate-thread update with an initial Unity-thread step.
		/// </summary>
		SeparateAndUnityInit = 2,
	}
}
