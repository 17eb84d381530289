/*
 * Pooled shop that, on its first enable, rolls one item per slot position from the shop loot table
 * and spawns a weapon-part or buff shop object there. Spawned objects are kept in
 * GameplayShopObjects. A purchase replaces its entry with null and raises OnItemPurchased, so
 * HasItemsToBuy reports whether any unsold slot remains. The context-menu test methods spawn the
 * testing ItemID at the first position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class GameplayShopRuntimeManagerInstance : PoolSpawnedMonoBehaviour
{
    [Header("Prefabs")]
    public GameObject GameplayShopItemPositionPrefab;
    [Header("References")]
    public Transform ShopItemPositionParentTransform;
    [Header("Testing")]
    public string ItemID;

    /// <summary>
    /// Number of rerolls allowed per slot when a rolled ID is already in the shop.
    /// </summary>
    private const int MAX_REROLL_TIMES = 10;

    [Header("Runtime")]
    public List<Transform> ItemPositionTransforms = new List<Transform>();
    public List<GameplayShopObject> GameplayShopObjects = new List<GameplayShopObject>();

    public SafeEvent<GameplayShopObject> OnItemPurchased = new SafeEvent<GameplayShopObject>();

    public bool HasItemsToBuy()
    {
        if (GameplayShopObjects.Count > 0)
        {
            for (int i = 0; i < GameplayShopObjects.Count; i++)
            {
                // Purchased slots hold null, so any non-null entry means something is still for
                // sale.
                if (GameplayShopObjects[i] != null)
                    return true;
            }
        }
        return false;
    }

    [ContextMenu("Test Spawn Item")]
    public void TestSpawnItem()
    {
        Transform t = Pool.Instance.Spawn(GameplayShopDataManager.Instance.GameplayShopItemPrefab.transform, ItemPositionTransforms[0].position, Quaternion.identity, null);

        GameplayShopObject go = t.GetComponent<GameplayShopObject>();

        go.SetupFromShop(this,ItemID);

        GameplayShopObjects.Add(go);
    }

    [ContextMenu("Test Spawn Buff")]
    public void TestSpawnBuff()
    {
        Transform t = Pool.Instance.Spawn(GameplayShopDataManager.Instance.GameplayShopBuffPrefab.transform, ItemPositionTransforms[0].position, Quaternion.identity, null);

        GameplayShopObject go = t.GetComponent<GameplayShopObject>();

        go.SetupFromShop(this, ItemID);

        GameplayShopObjects.Add(go);
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        Setup();
    }

    public void CreateItem(string id,bool isWeaponPart, Vector3 position)
    {
        Transform t = null;

        // Weapon parts get the item prefab and everything else gets the buff prefab; the object is
        // then set up and tracked.
        if (isWeaponPart)
            t = Pool.Instance.Spawn(GameplayShopDataManager.Instance.GameplayShopItemPrefab.transform, position, Quaternion.identity, null);
        else t = Pool.Instance.Spawn(GameplayShopDataManager.Instance.GameplayShopBuffPrefab.transform, position, Quaternion.identity, null);

        GameplayShopObject go = t.GetComponent<GameplayShopObject>();

        go.SetupFromShop(this, id);

        GameplayShopObjects.Add(go);
    }

    public void Setup()
    {
        var dataManagerInstance = GameplayShopDataManager.Instance;
        HashSet<string> alreadyRolled = new HashSet<string>();

        // Rolls once per position and keeps a set of IDs so the same item is not offered twice;
        // HashSet.Add returns false for an ID already present, which triggers a reroll.
        for (int i = 0; i < ItemPositionTransforms.Count; i++)
        {
            string id = RuntimeLootManager.Instance.GetIDFromExternTable(dataManagerInstance.Table, LootTableManager.Instance.UseRollForCollection);

            int rerollAttempts = MAX_REROLL_TIMES;

            while (rerollAttempts > 0 && !alreadyRolled.Add(id))
            {
                id = RuntimeLootManager.Instance.GetIDFromExternTable(dataManagerInstance.Table, LootTableManager.Instance.UseRollForCollection);

                rerollAttempts--;
            }

            // When the counter reaches zero, the warning is logged and the latest ID is used
            // without being checked against the set or added to it.
            if (rerollAttempts <= 0)
                Debug.LogWarning("CRITICAL -- couldn't roll enough different items for the shop!", this);

            // An ID counts as a weapon part when WeaponComponentManager finds it; otherwise it is
            // spawned as a buff.
            CreateItem(id, WeaponComponentManager.Instance.GetByID(id) != null, ItemPositionTransforms[i].position);
        }
    }

    public void ReportItemPurchased(GameplayShopObject shopObject)
    {
        Debug.LogWarning("ReportItemPurchased " + shopObject.ItemID);

        int index = GameplayShopObjects.IndexOf(shopObject);

        // The entry is nulled rather than removed, so the list keeps one entry per spawned object
        // and HasItemsToBuy skips it.
        GameplayShopObjects[index] = null;

        OnItemPurchased.Invoke(shopObject);
    }
}
