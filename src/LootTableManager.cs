/*
 * Global loot settings asset, loaded lazily from Resources at ResourcePath. It holds the fallback
 * money amount, the research multipliers, the normalization and collection-roll switches, and the
 * tables looked up by LootType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

[CreateAssetMenu(fileName = "LootTableManager", menuName = "Manager/Loot Table Manager")]
public class LootTableManager : ScriptableObject
{
    private static LootTableManager _instance;

    public bool UseDefaultMoneyDrop = true;
    public int DefaultMoneyDropAmount = 1;

    public float CollectionResearchedChanceMultiplier = 1f;

    public float ItemResearchedChanceMultiplier = 1f;

    public bool UseRollForCollection = true;
    public bool UseRelativeChanceAsSum = true;

    [Space]
    public List<LootTable> Tables = new List<LootTable>();

    public static LootTableManager Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
            }

            // A missing asset is logged on every access, and null is returned.
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = (LootTableManager)Resources.Load(ResourcePath);
    }

    /// <summary>
    /// Returns the first table of that type, or null when none matches; RuntimeLootManager then
    /// yields a null ID.
    /// </summary>
    public LootTable GetLootTable(LootType lootType)
    {
        for (int i = 0; i < Tables.Count; i++)
        {
            if (Tables[i].Type == lootType)
            {
                return Tables[i];
            }
        }

        return null;
    }
    
    public static string ResourcePath = "LootTableManager";
}
