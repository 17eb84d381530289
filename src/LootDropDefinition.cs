/*
 * One weighted drop entry of a LootClass. It converts implicitly to its ID, and a MinGalaxyIndex
 * below zero means no galaxy gate.
 */
using System;
using UnityEngine;
using Utilities;

[Serializable]
public class LootDropDefinition
{
    public string ID;
    public bool UseUnlockCheck;

    public int MinGalaxyIndex = -1;

    public float RelativeChance = 1f;

    public static implicit operator string(LootDropDefinition def)
    {
        return def.ID;
    }
}
