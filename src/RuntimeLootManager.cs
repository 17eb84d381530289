/*
 * Scene-persistent singleton that rolls loot IDs from LootTableManager's tables and remembers
 * every ID rolled since the last galaxy change. The instance is found or created on first access
 * and kept across scene loads. LootClass reads the remembered set to shift chances toward drops
 * not yet rolled, and ClearForGalaxyChange resets it.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class RuntimeLootManager : MonoBehaviour
{
    private static RuntimeLootManager _instance;
    public static RuntimeLootManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RuntimeLootManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("RuntimeLootManager").AddComponent<RuntimeLootManager>();
                }

                _instance.Initialize();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Holds every rolled ID, including rolls from extern tables, and grows until
    /// ClearForGalaxyChange.
    /// </summary>
    public HashSet<string> RolledIDSInGalaxy = new HashSet<string>();

    public bool HasRolledIDInGalaxy(string id)
    {
        return RolledIDSInGalaxy.Contains(id);
    }
    
    public void ClearForGalaxyChange()
    {
        RolledIDSInGalaxy.Clear();
    }

    private void Initialize()
    {
        DontDestroyOnLoad(gameObject);
    }

    public List<string> GetIDs(int count, LootTypeMask typeMask, bool restrictToSingleType=false)
    {
        if (typeMask.Value == 0)
        {
            return null;
        }

        List<string> ids = new List<string>(count);

        // One type is drawn up front. Without restrictToSingleType it is redrawn after each ID, so
        // a mixed mask can give mixed types.
        LootType lootType = typeMask.Random();

        for (int i = 0; i < count; i++)
        {
            ids.Add(GetID(lootType));

            if (!restrictToSingleType)
            {
                lootType = typeMask.Random();
            }
        }

        return ids;
    }

    /// <summary>
    /// restrictToSingleType has no effect here; every ID comes from lootType's table.
    /// </summary>
    public List<string> GetIDs(int count, LootType lootType, bool restrictToSingleType=false)
    {
        if (lootType == LootType.None)
        {
            return null;
        }

        List<string> ids = new List<string>(count);

        for (int i = 0; i < count; i++)
        {
            ids.Add(GetID(lootType));
        }

        return ids;
    }

    public string GetID(LootType lootType)
    {
        LootTable table = LootTableManager.Instance.GetLootTable(lootType);
        if (table == null)
        {
            // Without a table nothing is recorded and null is returned, which the spawning effects
            // log as a null ID.
            return null;
        }

        string lastID = table.RollID(LootTableManager.Instance.UseRollForCollection);

        RolledIDSInGalaxy.Add(lastID);

        return lastID;
    }

    public string GetIDFromExternTable(LootTable table, bool useRollForCollection)
    {
        string lastID = table.RollID(useRollForCollection);

        RolledIDSInGalaxy.Add(lastID);

        return lastID;
    }
}
