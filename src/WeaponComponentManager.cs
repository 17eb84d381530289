/*
 * A singleton asset, loaded from Resources, that indexes WeaponPartGroup assets and finds weapon
 * definitions and components in them by ID. It also spawns pooled pickup prefabs and combines stat
 * modifiers. The first access to Instance loads the asset and builds the group-ID index that
 * group-keyed lookups require. ID-only lookups scan Groups in list order and return the first
 * match. CalculateResult combines a base stat with modifiers evaluated at a time value, using a
 * different rule for each StatType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

[CreateAssetMenu(menuName = "Manager/WeaponComponentManager", fileName = "WeaponComponentManager")]
public class WeaponComponentManager : ScriptableObject, ICompositeDataManager<BaseWeaponPart>
{
    private static WeaponComponentManager _instance;

    [Serializable]
    public class ComponentTypeData
    {
        public WeaponComponentType Type;
        public Color Color;
    }
    
    public enum StatType
    {
        Spread,
        Damage,
        OffsetCurve
    }

    #region Singleton

    /// <summary>
    /// Loads lazily on first access and retries while null; it logs a warning and returns null if
    /// the asset is not found.
    /// </summary>
    public static WeaponComponentManager Instance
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

    /// <summary>
    /// Builds the group index only when the load succeeded.
    /// </summary>
    private static void LoadInstance()
    {
        _instance = Resources.Load<WeaponComponentManager>(ResourcePath);

        if (_instance != null)
        {
            _instance.CheckRebuildDictionary();
        }
    }

    #endregion

    #region Static model Methods
    /// <summary>
    /// Averages a series of stats weighted equally. Timeframe for curves also normalized to 0f - 1f
    /// </summary>
    private static float Average(float t, float baseStat, List<WeaponPropertySingle> mods)
    {
        // The base stat counts as one sample: base 10 with mods 4 and 7 gives 21 / 3 = 7. An empty
        // list returns the base unchanged.
        float sum = baseStat;
        float count = 1;

        for (int i = 0; i < mods.Count; i++)
        {
            sum += mods[i].Evaluate(t);
            count++;
        }

        return sum / count;
    }
    
    public static float CalculateResult(StatType type, float t, float baseStat, List<WeaponPropertySingle> mods)
    {
        if (type == StatType.OffsetCurve)
        {
            return Average(t, baseStat, mods);
        }

        // Spread weights each successive mod by a further factor of SpreadAngleSumWeight: base 10
        // with mods 4 and 4 at weight 0.5 gives 10 + 4 + 2 = 16, so mod order matters.
        float sumWeight = 1;

        switch (type)
        {
            case StatType.Spread:

                sumWeight = Instance.SpreadAngleSumWeight;

                float sum = baseStat;
                float currentWeight = 1;

                for (int i = 0; i < mods.Count; i++)
                {
                    sum += currentWeight * mods[i].Evaluate(t);
                    currentWeight *= sumWeight;
                }
                return sum;
            case StatType.Damage:

                // Damage multiplies: base 10 with mods 1.5 and 2 gives 30.
                float result = baseStat;

                for (int i = 0; i < mods.Count; i++)
                {
                    result *= mods[i].Evaluate(t);
                }
                return result;
        }

        // Reached only for a StatType value outside the three handled cases.
        Debug.LogWarning("Calculating weird stuff? " + type);

        return 0;
    }

    #endregion
    
    #region Spawning

    public static string ResourcePath = "WeaponComponentManager";
    
    /// <summary>
    /// Creates a new GameObject named after the definition, then attaches and configures the weapon
    /// system on it.
    /// </summary>
    public static ComponentWeaponSystem Spawn(WeaponDefinition baseComponent, params WeaponComponent[] modifiers)
    {
        var result = new GameObject(baseComponent.name).AddComponent<ComponentWeaponSystem>();
        Apply(result, baseComponent, modifiers);
        return result;
    }

    public static void Apply(ComponentWeaponSystem target, WeaponDefinition definition, params WeaponComponent[] modifiers)
    {
        // Components are added before the definition is assigned.
        target.AddWeaponComponent(modifiers);
        target.Definition = definition;
    }

    #endregion
    
    /// <summary>
    /// Built once per loaded instance and not rebuilt if Groups changes later; a duplicate group ID
    /// makes Add throw.
    /// </summary>
    [NonSerialized] private Dictionary<string, int> _groupIDToIndex;

    private void CheckRebuildDictionary()
    {
        if (_groupIDToIndex == null)
        {
            _groupIDToIndex = new Dictionary<string, int>();

            for (int i = 0; i < Groups.Count; i++)
            {
                _groupIDToIndex.Add(Groups[i].ID, i);
            }
        }
    }
    
    /// <summary>
    /// Any ID that is not a component, including unknown IDs and definitions, reports Definition.
    /// </summary>
    public WeaponPartType GetWeaponPartType(string id)
    {
        var component = GetComponentByID(id);

        if (component == null)
        {
            return WeaponPartType.Definition;
        }

        // Only Modifier parts count as modifiers; every other component type is Special.
        return component.Type == WeaponComponentType.Modifier
            ? WeaponPartType.Modifier
            : WeaponPartType.Special;
    }
    
    public bool HasDefinitionID(string id)
    {
        for (int i = 0; i < Groups.Count; i++)
        {
            // A null result fails the type test, so missing IDs simply continue the scan.
            if (Groups[i].GetByID(id) is WeaponDefinition)
            {
                return true;
            }
        }

        return false;
    }
    
    public bool HasComponentID(string id)
    {
        for (int i = 0; i < Groups.Count; i++)
        {
            var part = Groups[i].GetByID(id);

            if (part != null && part is WeaponComponent)
            {
                return true;
            }
        }

        return false;
    }

    public WeaponDefinition GetDefinitionByID(string id)
    {
        for (int i = 0; i < Groups.Count; i++)
        {
            var part = Groups[i].GetByID(id);

            if (part != null && part is WeaponDefinition)
            {
                return part as WeaponDefinition;
            }
        }

        return null;
    }

    public WeaponComponent GetComponentByID(string id)
    {
        for (int i = 0; i < Groups.Count; i++)
        {
            var part = Groups[i].GetByID(id);

            if (part is WeaponComponent)
            {
                return part as WeaponComponent;
            }
        }

        return null;
    }

    /// <summary>
    /// When an ID exists as both a component and a definition, the component pickup wins.
    /// </summary>
    public GameObject SpawnPickup(string weaponPartID, Vector3 position, bool logError = true)
    {
        if (HasComponentID(weaponPartID))
        {
            return SpawnPickup(false, weaponPartID, position);
        }
        else if (HasDefinitionID(weaponPartID))
        {
            return SpawnPickup(true, weaponPartID, position);
        }

        if (logError)
        {
            Debug.LogError($"No definition or component found with id \"{weaponPartID}\"");
        }

        return null;        
    }
    
    /// <summary>
    /// Returns null when the ID is not found; if the pickup lacks EquipWeaponComponentEffect, an
    /// error is logged but the spawned object is still returned.
    /// </summary>
    public GameObject SpawnPickup(bool isWeaponDefinition, string weaponPartID, Vector3 position)
    {
        if (isWeaponDefinition)
        {
            var definition = GetDefinitionByID(weaponPartID);

            if (definition == null)
            {
                return null;
            }

            var instance = Utilities.Pool.Instance.Spawn(PickupWeaponDefinitionPrefab.transform, position, Quaternion.identity);

            var equip = instance.GetComponent<EquipWeaponComponentEffect>();

            if (equip == null)
            {
                Debug.LogError("EquipWeaponComponentEffect not found on pickup prefab!");
            }
            else
            {
                equip.InitializeWeaponPartData(isWeaponDefinition, weaponPartID, true);
            }

            return instance.gameObject;
        }
        else
        {
            var part = GetComponentByID(weaponPartID);

            if (part == null)
            {
                return null;
            }

            var instance = Utilities.Pool.Instance.Spawn(PickupWeaponComponentPrefab.transform, position, Quaternion.identity);

            var equip = instance.GetComponent<EquipWeaponComponentEffect>();

            if (equip == null)
            {
                Debug.LogError("EquipWeaponComponentEffect not found on pickup prefab!");
            }
            else
            {
                equip.InitializeWeaponPartData(isWeaponDefinition, weaponPartID, true);
            }

            return instance.gameObject;
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for an unknown group ID; the index exists only when the instance
    /// was loaded through Instance.
    /// </summary>
    public BaseWeaponPart GetByID(string groupId, string objectId)
    {
        return Groups[_groupIDToIndex[groupId]].GetByID(objectId);
    }

    public List<string> GetGroupIDs()
    {
        return new List<string>(_groupIDToIndex.Keys);
    }

    public List<string> GetIDs(string groupId)
    {
        return Groups[_groupIDToIndex[groupId]].GetIDs();
    }

    public UnityEngine.Object GetObjectByID(string groupId, string objectId)
    {
        return GetByID(groupId, objectId);
    }
    
    /// <summary>
    /// Returns the first match in group order and logs a warning when no group has the ID.
    /// </summary>
    public BaseWeaponPart GetByID(string id)
    {
        for (int i = 0; i < Groups.Count; i++)
        {
            var part = Groups[i].GetByID(id);

            if (part != null)
            {
                return part;
            }
        }
        
        Debug.LogWarning($"No weapon part with id {id}", this);
        return null;
    }

    /// <summary>
    /// Concatenates the IDs from every group; the same ID can appear more than once.
    /// </summary>
    public List<string> GetIDs()
    {
        var ret = new List<string>();

        for (int i = 0; i < Groups.Count; i++)
        {
            ret.AddRange(Groups[i].GetIDs());
        }

        return ret;
    }

    public UnityEngine.Object GetObjectByID(string id)
    {
        return GetByID(id);
    }

    [Header("Pickup Prefabs")]
    public GameObject PickupWeaponDefinitionPrefab;
    public GameObject PickupWeaponComponentPrefab;

    [Header("Base Variables")]
    public float FiringTimeBase = 60f;
    /// <summary>
    /// Per-mod decay factor used by CalculateResult for Spread.
    /// </summary>
    public float SpreadAngleSumWeight = 0.5f;
    public float BulletRaycastOffset = 0.00001f;
    
    [Header("Display Variables")]
    public Color DefaultWeaponDefinitionColor = Color.red;
    public List<ComponentTypeData> DefaultWeaponComponentColors = new List<ComponentTypeData>();

    /// <summary>
    /// Returns the colour of the first entry matching the type; otherwise logs a warning and falls
    /// back to DefaultWeaponDefinitionColor.
    /// </summary>
    public Color GetColorForComponentType(WeaponComponentType type)
    {
        for (int i = 0; i < DefaultWeaponComponentColors.Count; i++)
        {
            if (DefaultWeaponComponentColors[i].Type == type)
            {
                return DefaultWeaponComponentColors[i].Color;
            }
        }
        
        Debug.LogWarning($"No color defined for type {type.ToString()}");

        return DefaultWeaponDefinitionColor;
    }

    [Header("Composite groups")]
    public List<WeaponPartGroup> Groups = new List<WeaponPartGroup>();
}
