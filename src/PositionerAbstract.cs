/*
 * Base class for components that turn a prefab list into positions and spawn data. Subclasses
 * implement GetSpawnObjectData and GetPositions. They share the cast-check settings, the cached
 * transform and ImplicitCircleList, which holds the circles accepted during one generation pass.
 * PreCheckList validates the prefab list before a subclass uses it.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class PositionerAbstract : MonoBehaviour
{
	[Header("Cast Check Settings")]
	public bool ShouldUseCastCheck;
	public bool ShouldCheckTriggers;
	public LayerMask LayerMask;
	/// <summary>
	/// Mask that overlap checks actually use; subclasses set it from LayerMask or from each
	/// prefab's layer before casting.
	/// </summary>
	protected LayerMask CurrentLayerMask;

	public float DefaultCastRadius = 5;
	public bool UsePrefabLayerMask = true;

	protected Transform _myTransform;
	public Transform MyTransform
	{
		get
		{
			if (_myTransform == null)
			{
				_myTransform = transform;
			}
			return _myTransform;
		}
	}

	[Header("DEBUG ONLY")]
	protected List<Vector3> ImplicitCircleList = new List<Vector3>();
	public abstract List<PoolSpawnObjectData> GetSpawnObjectData(List<GameObject> prefabs);
	public abstract List<Vector3> GetPositions(int itemCount = -1);

	/// <summary>
	/// Precheck the provided prefabs and clean the list 
	/// - can void the list if needed, use the positioners however the implementation sees fit.
	/// </summary>
	/// <param name="prefabs"></param>
	/// <returns></returns>
	public List<GameObject> PreCheckList(List<GameObject> prefabs)
	{
		if (prefabs == null || prefabs.Count == 0)
		{
			Debug.LogWarning("No prefabs assigned in the circle generator " + gameObject.name + " - returning without generation!", gameObject);
			return null;
		}

		// Walking backwards means RemoveAt never shifts an entry that has not been checked yet.
		// The list is changed in place, so the caller's own list also loses its null entries.
		for (int i = prefabs.Count - 1; i >= 0; i--)
		{
			if (prefabs[i] == null)
			{
				Debug.LogWarning("Null prefab at index " + i + " removing it and continuing with generation");
				prefabs.RemoveAt(i);
			}
		}

		// Catches a list that held only nulls and is empty after the removals above.
		if (prefabs == null || prefabs.Count == 0)
		{
			Debug.LogWarning("No prefabs assigned in the circle generator " + gameObject.name + " - returning without generation!", gameObject);
			return null;
		}

		return prefabs;
	}
}
