/*
 * ScriptableObject catalogue of ability prefabs, loaded lazily from Resources under ResourcePath
 * and searched by each prefab's ID string. GetByID returns the prefab itself, while
 * GetInstanceByID spawns a pooled copy.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

[CreateAssetMenu(menuName = "Manager/ActiveAbilityDataManager", fileName = "ActiveAbilityDataManager")]
public class ActiveAbilityDataManager : ScriptableObject, IDataManager<AbstractActiveAbility>
{
    public static string ResourcePath = "ActiveAbilityDataManager";
        
    public List<AbstractActiveAbility> ActiveAbilityPrefabs;
    
    static ActiveAbilityDataManager _instance = null;
    public static ActiveAbilityDataManager Instance
    {
        get
        {
            if (_instance==null)
            {
                LoadInstance();
            }

            // Logged on every access while no asset exists at ResourcePath, because a failed load
            // leaves the field null and the next access tries to load again.
            if (_instance == null)
                Debug.LogWarning("Instance is null");
                
            return _instance;
        }
    }
    
    static void LoadInstance()
    {
        _instance = (ActiveAbilityDataManager)Resources.Load(ResourcePath);
    }

    public List<string> GetIDs()
    {
        List<string> list = new List<string>(ActiveAbilityPrefabs.Count);

        for (int i = 0; i < ActiveAbilityPrefabs.Count; i++)
        {
            list.Add(ActiveAbilityPrefabs[i].ID);
        }

        return list;
    }

    public Object GetObjectByID(string id)
    {
        return GetByID(id);
    }
    
    /// <summary>
    /// Linear search that returns the first prefab whose ID matches exactly. Later duplicates are
    /// never returned, and no match gives null.
    /// </summary>
    public AbstractActiveAbility GetByID(string id)
    {
        for (int i = 0; i < ActiveAbilityPrefabs.Count; i++)
        {
            if (ActiveAbilityPrefabs[i].ID==id)
            {
                return ActiveAbilityPrefabs[i];
            }
        }

        return null;
    }

    public AbstractActiveAbility GetInstanceByID(string id)
    {
        for (int i = 0; i < ActiveAbilityPrefabs.Count; i++)
        {
            if (ActiveAbilityPrefabs[i].ID==id)
            {
                // The copy is spawned at the origin with no parent. SetActiveAbility later
                // reparents it and despawns it back to the pool when it is replaced.
                var instance = Pool.Instance.Spawn(ActiveAbilityPrefabs[i].transform, Vector3.zero, Quaternion.identity, null);
                return instance.GetComponent<AbstractActiveAbility>();
            }
        }

        return null;
    }
}
