/*
 * Asks the assigned Positioner for spawn data built from Prefabs and sends it to the pool as one
 * group. Spawns are parented to this transform when ParentToMe is set, and GroupGeneratedCallback
 * is attached only in play mode or when UseCallbackInEditTime is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class GeneratorSinglePositioner : GeneratorAbstract
{
	[Header("Positioner")]
	public PositionerAbstract Positioner;
	[Header("Callback Options")]
	public bool UseCallbackInEditTime = true;
	[Header("Data")]
	public List<GameObject> Prefabs = new List<GameObject>();

	public override void Generate(System.Action<GeneratorAbstract> callback = null)
	{
		base.Generate(callback);

		if (Positioner == null)
		{
			Debug.LogError("Error: Positioner is null!", gameObject);
			return;
		}

		List<PoolSpawnObjectData> dataList = Positioner.GetSpawnObjectData(Prefabs);

		PoolSpawnObjectDataGroup dataGroup = new PoolSpawnObjectDataGroup();
		dataGroup.SpawnData = dataList;
		dataGroup.ParentTransform = ParentToMe ? MyTransform : null;
		if (UseCallbackInEditTime || Application.isPlaying)
		{
			dataGroup.Callback = GroupGeneratedCallback;
		}
		Utilities.Pool.SpawnGGenGroup(dataGroup);
	}



}
