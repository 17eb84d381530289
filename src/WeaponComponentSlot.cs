/*
 * Holds one weapon component slot: the component types it accepts, the instance that fills it, its
 * ownership indices and the real time it was last filled. Initialize must run before
 * AllowedTypesHashset is used, because the set is filled only from AllowedTypes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class WeaponComponentSlot
{
    [Header("Edit-time Data")]
    public List<WeaponComponentType> AllowedTypes = new List<WeaponComponentType>();

    public HashSet<WeaponComponentType> AllowedTypesHashset = new HashSet<WeaponComponentType>();

    [Header("Runtime Data")]
    public PlayerOwnershipData OwnershipData = new PlayerOwnershipData(-1, -1);
    public WeaponComponentInstance WeaponComponentInstance;

    public Boolean IsVisibleInUI = true;
    public Single Timestamp;

    public WeaponComponent WeaponComponentReference
    {
        get
        {
            if (WeaponComponentInstance == null) return null;

            return WeaponComponentInstance.Component;
        }
    }

    public Boolean HasReference
    {
        get
        {
            return WeaponComponentInstance != null;
        }
    }

    /// <summary>
    /// Copies AllowedTypes into the hash set and logs any duplicates. The set is never cleared, so
    /// a second call logs every type as a duplicate. Both ownership indices are reset to -1.
    /// </summary>
    public void Initialize()
    {
        for (Int32 i = 0; i < AllowedTypes.Count; i++)
        {
            if (!AllowedTypesHashset.Contains(AllowedTypes[i]))
            {
                AllowedTypesHashset.Add(AllowedTypes[i]);
            }
            else
            {
                Debug.LogError("Duplicate allowed type in component slot " + AllowedTypes[i]);
            }
        }

        OwnershipData.ComponentOwnershipDataIndex = -1;
        OwnershipData.SharedListIndex = -1;
    }

    public void SetReference(PlayerOwnershipData data, WeaponComponentInstance component)
    {
        OwnershipData = data;
        WeaponComponentInstance = component;

        // realtimeSinceStartup is not scaled by Time.timeScale, so it keeps advancing when
        // timeScale is zero.
        Timestamp = Time.realtimeSinceStartup;
    }
}
