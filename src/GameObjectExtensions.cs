using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary> Returns the first component of type T found by traversing the hierarchy upwards. </summary>
	/// <param name="go"> The Game Object this method exends. </param>
	/// <param name="includeInactive"> if set to <c>true</c> inactive Game Objects will be traversed. </param>
	public static T GetComponentInParent<T>(this GameObject go, bool includeInactive)
		where T : Component
	{
		if (!includeInactive)
			return go.GetComponentInParent<T>();
		T result = null;
		// The comma runs the lookup before moving to the parent, so `next` is already the parent
		// when the check runs; the empty body makes the header do all the work.
		for (Transform next = go.transform; result == null && next != null;
			result = next.gameObject.GetComponent<T>(), next = next.parent) ;
		// Pay attention that a comma follows the assignment result = ..
		return result;
	}

	/// <summary> Returns the first component of type T found by traversing the hierarchy upwards. </summary>
	/// <param name="trans"> The transform this extension method is exended to. </param>
	/// <param name="includeInactive"> if set to <c>true</c> inactive Game Objects will be traversed. </param>
	public static T GetComponentInParent<T>(this Transform trans, bool includeInactive)
		where T : Component
	{
		if (!includeInactive)
			return trans.GetComponentInParent<T>();
		T result = null;
		// Walks upward through inactive objects too, which the built-in GetComponentInParent(T)
		// skips.
		for (; result == null && trans != null; result = trans.gameObject.GetComponent<T>(), trans = trans.parent) ;

		return result;
	}

	/// <summary> Returns the component of type T on the Game Object, adding one when it has none. </summary>
	public static T GetOrAddComponent<T>(this GameObject go)
		where T : Component
	{
		T result = go.GetComponent<T>();
		if (result == null)
			result = go.AddComponent<T>();
		return result;
	}
}
