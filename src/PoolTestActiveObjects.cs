/*
 * Test helper that spawns each prefab in Prefabs as one pooled group under this transform, and can
 * switch the active state of all its current children as another group.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolTestActiveObjects : MonoBehaviour
{
    public List<GameObject> Prefabs = new List<GameObject>();

    public void Spawn()
    {
        PoolSpawnObjectDataGroup group = new PoolSpawnObjectDataGroup();
        group.SpawnData = new List<PoolSpawnObjectData>();
        for (int i = 0; i < Prefabs.Count; ++i)
        {
            // Prefabs are offset by Vector3.right * i, so index 2 gets (2, 0, 0).
            group.SpawnData.Add(new PoolSpawnObjectData(Prefabs[i], Vector3.right * i, Quaternion.identity, 1.0f, false, null));
        }
        group.ParentTransform = transform;
        Utilities.Pool.SpawnGGenGroup(group);
    }

    public void ChangeActive(ActivateType type)
    {
        PoolActivateObjectDataGroup group = new PoolActivateObjectDataGroup();
        group.MyActivateType = type;
        group.ActivateData = new List<PoolActivateObjectData>();
        // Every direct child at the time of the call is included; grandchildren are not.
        for (int i = 0; i < transform.childCount; ++i)
        {
            group.ActivateData.Add(new PoolActivateObjectData()
            {
                Object = transform.GetChild(i).gameObject
            });
        }
        Utilities.Pool.ChangeActiveGGenGroup(group);
    }
}
