/*
 * Plain data types for a pool spawn request. Each PoolSpawnObjectData describes one instance. A
 * PoolSpawnObjectDataGroup bundles these with a shared parent, a callback and a disabled-spawn
 * flag. PoolSpawnResultDataGroup carries back the created instances.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PoolSpawnObjectData
{
	public GameObject Prefab;
	public Vector3 Position;
	public Quaternion Rotation;
	public Vector3 Scale;

	public bool UseCustomParent;
	public Transform CustomParent;

	/// <summary>
	/// Uniform-scale shortcut: a scale of 2 becomes (2, 2, 2) and is forwarded to the Vector3
	/// constructor.
	/// </summary>
	public PoolSpawnObjectData(GameObject prefab, Vector3 position, Quaternion rotation, float scale, bool useCustomParent = false, Transform customParent = null)
		: this(prefab, position, rotation, Vector3.one * scale, useCustomParent, customParent)
	{
	}

	public PoolSpawnObjectData(GameObject prefab, Vector3 position, Quaternion rotation, Vector3 scale, bool useCustomParent = false, Transform customParent = null)
	{
		Prefab = prefab;
		Position = position;
		Rotation = rotation;
		Scale = scale;
		UseCustomParent = useCustomParent;
		CustomParent = customParent;
	}
}

public class PoolSpawnObjectDataGroup
{
	public List<PoolSpawnObjectData> SpawnData = new List<PoolSpawnObjectData>();
	public Transform ParentTransform;
	public System.Action<PoolSpawnResultDataGroup> Callback;
	public bool ShouldSpawnDisabled;
}

public class PoolSpawnResultDataGroup
{
	public List<GameObject> Instances = new List<GameObject>();
}
