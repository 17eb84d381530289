/*
 * On Awake, fills the Pool's despawned queue for Prefab with PrespawnCount inactive copies.
 */
using UnityEngine;
using Utilities;

public class PoolPrespawn : MonoBehaviour
{
    public GameObject Prefab;
    public int PrespawnCount = 16;

    void Awake()
    {
        Utilities.Pool.Instance.SpawnToDespawned(Prefab.transform, PrespawnCount);
    }
}
