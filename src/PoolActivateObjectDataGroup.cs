/*
 * Plain data types for a pool activation request: the objects to activate, an ActivateType, and a
 * callback that receives the activated objects.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PoolActivateObjectData
{
	public GameObject Object;
}

public class PoolActivateObjectDataGroup
{
	public ActivateType MyActivateType;
	public List<PoolActivateObjectData> ActivateData = new List<PoolActivateObjectData>();
	public System.Action<PoolActivateResultDataGroup> Callback;
}

public class PoolActivateResultDataGroup
{
	public List<GameObject> ActivatedObjects = new List<GameObject>();
}
