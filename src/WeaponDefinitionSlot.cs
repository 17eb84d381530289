/*
 * Holds the player's weapon definition slot: the instance that fills it, its ownership indices and
 * the real time it was last filled. Initialize resets both ownership indices to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponDefinitionSlot
{
    [Header("Runtime Data")]
    public PlayerOwnershipData OwnershipData = new PlayerOwnershipData(-1, -1);
    public WeaponDefinitionInstance WeaponDefinitionInstance;

    public Single Timestamp;

    public WeaponDefinition WeaponDefinitionReference
    {
        get
        {
            if (WeaponDefinitionInstance == null) return null;

            return WeaponDefinitionInstance.Definition;
        }
    }

    public Boolean HasReference
    {
        get
        {
            return WeaponDefinitionInstance != null;
        }
    }

    public void Initialize()
    {
        OwnershipData.ComponentOwnershipDataIndex = -1;
        OwnershipData.SharedListIndex = -1;
    }

    public void SetReference(PlayerOwnershipData data, WeaponDefinitionInstance definition)
    {
        OwnershipData = data;
        WeaponDefinitionInstance = definition;

        // Uses the real-time clock, which Time.timeScale does not scale.
        Timestamp = Time.realtimeSinceStartup;
    }
}
