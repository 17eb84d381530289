/*
 * Resource-loaded asset that catalogs passive ability prefabs by ID. Instance loads it from
 * Resources under ResourcePath on first use and warns if it is missing. Lookups scan the prefab
 * list, while HasID uses a cached dictionary. GetInstanceByID clones a prefab for equipping, and
 * SpawnPickup places a pooled pickup carrying the ability's ID.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/PassiveAbilityDataManager", fileName = "PassiveAbilityDataManager")]
public class PassiveAbilityDataManager : ScriptableObject, IDataManager<AbstractPassiveAbility>
{
	public static string ResourcePath = "PassiveAbilityDataManager";

    #region Inspector

    public GameObject PassiveAbilityPickupPrefab;
    
    public Color FloatingTextColor = Color.white;

    public List<AbstractPassiveAbility> PassiveAbilityPrefabList = new List<AbstractPassiveAbility>();

    #endregion
    
    #region Singleton

    private static PassiveAbilityDataManager _instance;

    public static PassiveAbilityDataManager Instance 
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
            }

            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }
    
    private static void LoadInstance()
    {
        _instance = (PassiveAbilityDataManager) Resources.Load(ResourcePath);
    }
    #endregion

    // ID
    //-----------
    public List<string> GetIDs()
    {
        List<string> idList = new List<string>(PassiveAbilityPrefabList.Count);

        for (int i = 0; i < PassiveAbilityPrefabList.Count; i++)
        {
            idList.Add(PassiveAbilityPrefabList[i].ID);
        }

        return idList;
    }

    private Dictionary<string, AbstractPassiveAbility> _dict = new Dictionary<string, AbstractPassiveAbility>();

    public bool HasID(string id)
    {
        CheckRebuildDictionary();

        return _dict.ContainsKey(id);
    }

    private void CheckRebuildDictionary()
    {
        // Rebuilds when the cache is empty or its size differs from the list; this catches added
        // or removed prefabs but not a swap that keeps the count. Duplicates are skipped, so with
        // a duplicate ID the sizes differ and the cache is rebuilt on each HasID call.
        if (_dict == null || _dict.Count == 0 || _dict.Count != PassiveAbilityPrefabList.Count)
        {
            if (_dict == null)
            {
                _dict = new Dictionary<string, AbstractPassiveAbility>();
            }
            else
            {
                _dict.Clear();
            }

            for (int i = 0; i < PassiveAbilityPrefabList.Count; i++)
            {
                AbstractPassiveAbility pa = PassiveAbilityPrefabList[i];

                // The first prefab with a given ID wins in the cache; later duplicates are logged
                // and skipped.
                if (_dict.ContainsKey(pa.ID))
                {
                    Debug.LogError("Duplicate PassiveAbilityID \"" + pa.ID + "\"");
                }
                else
                {
                    _dict.Add(pa.ID, pa);
                }
            }
        }
    }
    
	public Object GetObjectByID(string id)
	{
		return GetByID(id);
	}

    /// <summary>
    /// Linear scan returning the first prefab whose ID matches, or null when none does; it does not
    /// use the cached dictionary.
    /// </summary>
    public AbstractPassiveAbility GetByID(string id)
    {
		for (int i = 0; i < PassiveAbilityPrefabList.Count; i++)
        {
            if (PassiveAbilityPrefabList[i].ID == id)
            {
                return PassiveAbilityPrefabList[i];
            }
        }

        return null;
    }

	/// <summary>
	/// The ID is set on the pickup before Initialize runs. The returned object is the pickup
	/// component's own GameObject, which may be a child of the spawned prefab root.
	/// </summary>
	public GameObject SpawnPickup(AbstractPassiveAbility ability, Vector3 position, Transform parent = null)
	{
		PickupPassiveAbilitySetup pickup = Utilities.Pool.Instance.
			Spawn(PassiveAbilityPickupPrefab.transform, position, Quaternion.identity, parent)
		.GetComponentInChildren<PickupPassiveAbilitySetup>();

		pickup.PassiveAbilityID = ability.ID;
		pickup.Initialize();
		
		return pickup.gameObject;
	}

    public GameObject SpawnPickup(string abilityID, Vector3 position, Transform parent = null)
    {
		return SpawnPickup(GetPrefabByID(abilityID), position, parent);
    }

    public AbstractPassiveAbility GetPrefabByID(string id)
    {
        for (int i = 0; i < PassiveAbilityPrefabList.Count; i++)
        {
            if (PassiveAbilityPrefabList[i].ID == id)
            {
                return PassiveAbilityPrefabList[i];
            }
        }

        return null;
    }
    
    /// <summary>
    /// Returns a new scene object cloned from the prefab, for the caller to own, or null when the
    /// ID is unknown; GetPrefabByID returns the prefab itself instead.
    /// </summary>
    public AbstractPassiveAbility GetInstanceByID(string id)
    {
        for (int i = 0; i < PassiveAbilityPrefabList.Count; i++)
        {
            if (PassiveAbilityPrefabList[i].ID == id)
            {
                GameObject go = Instantiate(PassiveAbilityPrefabList[i].gameObject);

                return go.GetComponent<AbstractPassiveAbility>();
            }
        }

        return null;
    }
}
