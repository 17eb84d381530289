/*
 * Central registry of equippable content, loaded from Resources as a singleton. Non-weapon
 * ItemData comes from NonWeaponItemGroupData lists and weapon prefabs from WeaponSystemGroupData
 * lists. Each side is flattened lazily into its own ID dictionary, keeping the first entry when an
 * ID repeats. Lookups by ID try items before weapons. The spawn methods pick a pickup prefab by
 * item type, attach an EquippableItem and configure its EquipItemEffect before activating it.
 * Editor helpers report duplicate IDs and fill the default stat lists per item type.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Utilities;

namespace StatSystem
{
    /// <summary>
    /// Names the stat types that belong to one item type; GetStatsForItemType returns the first
    /// entry that matches a type.
    /// </summary>
    [Serializable]
    public class DefaultItemStatList
    {
        public EquippableItemType ItemType;

        public List<StatType> Stats = new List<StatType>();
    }

    [CreateAssetMenu(menuName = "Manager/ItemDataManager", fileName = "ItemDataManager")]
    public class ItemDataManager : ScriptableObject, IDataManager<ItemData>
    {
        private static ItemDataManager _instance;

        public static string ResourcePath = "ItemDataManager";
        
        /// <summary>
        /// A missing asset means a null result plus a warning on every access.
        /// </summary>
        public static ItemDataManager Instance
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
            // The cast throws if the asset at ResourcePath is some other Object type.
            _instance = (ItemDataManager) Resources.Load(ResourcePath);
        }

        /// <summary>
        /// Fallback pickup, used when an item type has no dedicated prefab assigned.
        /// </summary>
        public GameObject ItemPickupBasePrefab;

        public GameObject WeaponItemPickupPrefab;
        public GameObject ShieldItemPickupPrefab;
        public GameObject HullItemPickupPrefab;
        public GameObject DriveItemPickupPrefab;

        public List<NonWeaponItemGroupData> NonWeaponItemDataGroupList = new List<NonWeaponItemGroupData>();

        public List<WeaponSystemGroupData> WeaponSystemPrefabsGroupList = new List<WeaponSystemGroupData>();

        [Header("Default Stats Per Item Type")]
        public List<DefaultItemStatList> DefaultStatTypesForItems = new List<DefaultItemStatList>();

        /// <summary>
        /// Both maps stay null until first use, when the CheckBuild methods fill them.
        /// </summary>
        private Dictionary<string, ItemData> ItemDataByID;
        public Dictionary<string, WeaponSystem> WeaponSystemsByID;

        /// <summary>
        /// Remembers where a weapon ID was first seen, so a later duplicate warning can point at
        /// the original group and position.
        /// </summary>
        public class CheckDuplicateDataWeaponSystem
        {
            public WeaponSystem WS;
            public WeaponSystemGroupData GroupData;
            public int GroupIndex;
            public int WSIndexInGroup;
        }

        /// <summary>
        /// Item IDs come from dictionary keys and are unique. Weapon IDs come straight from the
        /// group lists, so a repeated weapon ID, or one shared with an item, appears more than
        /// once.
        /// </summary>
        public List<string> GetIDs()
        {
            List<string> ids = GetAllItemIDs();
            ids.AddRange(GetAllWeaponIDs());

            return ids;
        }

        public UnityEngine.Object GetObjectByID(string id)
        {
            return GetByID(id);
        }

        public ItemData GetByID(string id)
        {
            return GetByID(id, true);
        }

        /// <summary>
        /// Checks items first, then a weapon prefab's Data, so an ID shared by both resolves to the
        /// item. The inner lookups are silenced so at most one combined warning is logged. A null
        /// id throws from Dictionary.ContainsKey.
        /// </summary>
        public ItemData GetByID(string id, bool logWarning)
        {
            ItemData itemData = GetItemDataByID(id, false);

            if (itemData == null)
            {
                WeaponSystem weapon = GetWeaponSystemPrefabByID(id, false);

                if (weapon != null)
                {
                    itemData = weapon.Data;
                }
            }

            if (itemData == null && logWarning)
            {
                Debug.LogWarning("Item Or Weapon By ID " + id + " not found, returning null.");
            }     

            return itemData;
        }

        public bool ContainsID(string id)
        {
            return GetByID(id, false) != null;
        }

        /// <summary>
        /// Any type without a case, or a case whose prefab is unassigned, falls back to
        /// ItemPickupBasePrefab.
        /// </summary>
        public GameObject GetPickupPrefabForItemType(EquippableItemType itemType)
        {
            switch (itemType)
            {
                case EquippableItemType.Shield:
                    if (ShieldItemPickupPrefab != null)
                    {
                        return ShieldItemPickupPrefab;
                    }
                    break;
                case EquippableItemType.Hull:
                    if (HullItemPickupPrefab != null)
                    {
                        return HullItemPickupPrefab;
                    }
                    break;
                case EquippableItemType.Drive:
                    if (DriveItemPickupPrefab != null)
                    {
                        return DriveItemPickupPrefab;
                    }
                    break;
                default:
                    break;
            }

            return ItemPickupBasePrefab;
        }

        // Item
        public List<string> GetAllItemIDs()
        {
            // Returns a new list, so callers may change it without touching the dictionary.
            CheckBuildItemDataDictionary();

            return new List<string>(ItemDataByID.Keys);
        }

        // Item
        private void CheckBuildItemDataDictionary(bool forceRebuild = false)
        {
            // Builds the map only once unless forced, so items added to the groups afterwards stay
            // invisible until a forced rebuild. A repeated ID keeps the first item and logs a
            // warning pointing at this manager.
            if (forceRebuild || ItemDataByID == null)
            {
                ItemDataByID = new Dictionary<string, ItemData>();

                for (int i = 0; i < NonWeaponItemDataGroupList.Count; i++)
                {
                    NonWeaponItemGroupData nonWeaponItemGroupData = NonWeaponItemDataGroupList[i];

                    for (int j = 0; j < nonWeaponItemGroupData.ItemDataList.Count; j++)
                    {
                        ItemData currentItemData = nonWeaponItemGroupData.ItemDataList[j];

                        if (ItemDataByID.ContainsKey(currentItemData.ID))
                        {
                            Debug.LogWarning("Duplicate item ID " + currentItemData.ID, this);
                        }
                        else
                        {
                            ItemDataByID.Add(currentItemData.ID, currentItemData);
                        }
                    }
                }
            }
        }

        // Item
        public ItemData GetItemDataByID(string id, bool logWarning = true)
        {
            // logWarning defaults to true, so plain calls warn on a miss, while GetByID passes
            // false.
            CheckBuildItemDataDictionary();

            if (ItemDataByID.ContainsKey(id))
            {
                return ItemDataByID[id];
            }
            else
            {
                if (logWarning)
                {
                    Debug.LogWarning("Item Data by id " + id + " not found, returning null.");
                }

                return null;
            }
        }

        // Weapon
        public List<string> GetAllWeaponIDs()
        {
            // Forces a rebuild of the weapon map on every call, which also refreshes
            // WeaponSystemsByID after the groups change.
            CheckBuildWeaponSystemDictionary(true);

            List<string> allWeaponIDs = new List<string>();

            for (int i = 0; i < WeaponSystemPrefabsGroupList.Count; i++)
            {
                WeaponSystemGroupData weaponSystemGroupData = WeaponSystemPrefabsGroupList[i];

                for (int j = 0; j < weaponSystemGroupData.WeaponSystemPrefabsList.Count; j++)
                {
                    allWeaponIDs.Add(weaponSystemGroupData.WeaponSystemPrefabsList[j].Data.ID);
                }
            }

            return allWeaponIDs;
        }

        // Weapons
        public void CheckBuildWeaponSystemDictionary(bool forceRebuild = false)
        {
            // Unlike the item map, this one is public and rebuilt by GetAllWeaponIDs. The first
            // prefab with an ID wins, and each duplicate warning uses the repeated prefab's
            // GameObject as context.
            if (forceRebuild || WeaponSystemsByID == null)
            {
                WeaponSystemsByID = new Dictionary<string, WeaponSystem>();

                for (int i = 0; i < WeaponSystemPrefabsGroupList.Count; i++)
                {
                    WeaponSystemGroupData weaponSystemGroupData = WeaponSystemPrefabsGroupList[i];

                    for (int j = 0; j < weaponSystemGroupData.WeaponSystemPrefabsList.Count; j++)
                    {
                        WeaponSystem weaponSystemPrefab = weaponSystemGroupData.WeaponSystemPrefabsList[j];
                        string ID = weaponSystemPrefab.Data.ID;

                        if (WeaponSystemsByID.ContainsKey(ID))
                        {
                            Debug.LogWarning("ItemDataManager: Duplicate item ID " + ID, weaponSystemPrefab.gameObject);
                        }
                        else
                        {
                            WeaponSystemsByID.Add(ID, weaponSystemPrefab);
                        }
                    }
                }
            }
        }

        // Weapon
        public WeaponSystem GetWeaponSystemPrefabByID(string id, bool logWarning = true)
        {
            // Returns the prefab asset itself; callers instantiate it, as SpawnWeapon and
            // SpawnAnyItemTypePickup do.
            CheckBuildWeaponSystemDictionary();

            if (WeaponSystemsByID.ContainsKey(id))
            {
                return WeaponSystemsByID[id];
            }
            else
            {
                if (logWarning)
                {
                    Debug.LogWarning("WeaponSystem prefab by id " + id + " not found, returning null.");
                }

                return null;
            }
        }

        // EquippableItem
        public EquippableItem GetEquippableItemFromItemData(ItemData itemData)
        {
            // Creates a new scene GameObject named after the item ID, which the caller then owns;
            // null input returns null without creating anything.
            if (itemData == null)
            {
                return null;
            }

            EquippableItem equippableItemInstance = new GameObject(itemData.ID).AddComponent<EquippableItem>();

            equippableItemInstance.Data = itemData;

            return equippableItemInstance;
        }
    
        /// <summary>
        /// Order matters here. The item is parented under the pickup, then the effect, found even
        /// on inactive children, gets ItemToEquip and Initialize. Only then is the pickup
        /// activated, so it becomes active already configured. A pickup prefab with no
        /// EquipItemEffect child leaves effect null and throws at the assignment.
        /// </summary>
        public GameObject SpawnPickup(ItemData itemData, Vector3 position)
        {
            GameObject itemPickupPrefab = GetPickupPrefabForItemType(itemData.ItemType);
            GameObject instance = Utilities.Pool.Instance.SpawnUnpooled(itemPickupPrefab, position, null, false);

            EquippableItem equippableItemInstance = GetEquippableItemFromItemData(itemData);

            equippableItemInstance.transform.SetParent(instance.transform);

            var effect = instance.GetComponentInChildren<Belvaren.Systems.TriggerEffect.EquipItemEffect>(true);

            effect.ItemToEquip = equippableItemInstance;
         
            effect.Initialize(equippableItemInstance.Data.ItemSprite, equippableItemInstance.Data.DisplayName);
            instance.SetActive(true);
            return instance;
        }

        // Weapon
        public WeaponSystem SpawnWeapon(string weaponID, Transform newParent)
        {
            // worldPositionStays false keeps the prefab's local transform under newParent. An
            // unknown ID logs a warning and passes null to Instantiate, which throws.
            return GameObject.Instantiate(GetWeaponSystemPrefabByID(weaponID), newParent, false);
        }

        /// <summary>
        /// Editor diagnostic that only logs. The first pass compares the ID fields of the
        /// non-weapon groups themselves. The second reads each weapon's ws.ID and checks it against
        /// that same map, then adds it there with its group index. It also checks a map of weapons
        /// seen so far. Two weapons sharing the ID "X" therefore trigger both warnings on the
        /// second one.
        /// </summary>
        public void CheckItemDataIDDuplicates()
        {
            Debug.LogWarning("Check Item Data ID for duplicates started");

            Dictionary<string, int> itemIDToDataGroupIndex = new Dictionary<string, int>();

            for (int i = 0; i < NonWeaponItemDataGroupList.Count; i++)
            {
                var itemDataGroup = NonWeaponItemDataGroupList[i];

                string itemID = itemDataGroup.ID;

                if (itemIDToDataGroupIndex.ContainsKey(itemID))
                {
                    Debug.LogWarning("Duplicate ID \"" + itemID + "\" from item on index \"" + itemIDToDataGroupIndex[itemID] + "\" found on ItemData (click warning)", NonWeaponItemDataGroupList[i]);   
                }
                else
                {
                    itemIDToDataGroupIndex.Add(itemID, i);
                }
            }

            Dictionary<string, CheckDuplicateDataWeaponSystem> itemIDToWSInstance = new Dictionary<string, CheckDuplicateDataWeaponSystem>();

            for (int i = 0; i < WeaponSystemPrefabsGroupList.Count; i++)
            {
                var WSGroupData = WeaponSystemPrefabsGroupList[i];

                for (int j = 0; j < WSGroupData.WeaponSystemPrefabsList.Count; j++)
                {
                    var ws = WSGroupData.WeaponSystemPrefabsList[j];

                    string itemID = ws.ID;

                    if (itemIDToDataGroupIndex.ContainsKey(itemID))
                    {
                        Debug.LogWarning("Duplicate ID \"" + itemID + "\" from item on index \"" + itemIDToDataGroupIndex[itemID]
                            + "\" + found on WeaponSystem \"" + ws.gameObject.name + "\" (click warning) on its ItemData", ws.gameObject);   
                    }
                    else
                    {
                        itemIDToDataGroupIndex.Add(itemID, i);
                    }

                    if (itemIDToWSInstance.ContainsKey(itemID))
                    {
                        var dup = itemIDToWSInstance[itemID];

                        Debug.LogWarning("Duplicate ID \"" + itemID + "\" from weapon system \"" + dup.WS.gameObject.name + "\""
                            + " on index \"" + dup.WSIndexInGroup + "\" in WeaponSystemGroupData " + dup.GroupData.ID + " which is at index "
                            + dup.GroupIndex + " in manager", dup.WS.gameObject);   
                    }
                    else
                    {
                        itemIDToWSInstance.Add(itemID, new CheckDuplicateDataWeaponSystem()
                        {
                            WS = ws,
                            GroupData = WSGroupData,
                            GroupIndex = i,
                            WSIndexInGroup = j,
                        });
                    }

                }
            }

            Debug.LogWarning("Check Item Data ID for duplicates finished");
        }

        // EquippableItem
        public GameObject SpawnPickup(EquippableItem equippableItemInstance, Vector3 position)
        {
            // Reparents the given instance rather than copying it, so the item moves out of
            // wherever it currently hangs; otherwise the setup order matches the ItemData
            // overload.
            GameObject itemPickupPrefab = GetPickupPrefabForItemType(equippableItemInstance.ItemType);
            GameObject instance = Utilities.Pool.Instance.SpawnUnpooled(itemPickupPrefab, position, null, false);
            EquippableItem itemToEquip = equippableItemInstance;
            itemToEquip.transform.SetParent(instance.transform);

            var effect = instance.GetComponentInChildren<Belvaren.Systems.TriggerEffect.EquipItemEffect>(true);

            effect.ItemToEquip = itemToEquip;
            effect.Initialize(equippableItemInstance.Data.ItemSprite, equippableItemInstance.Data.DisplayName);
            instance.SetActive(true);
            return instance;
        }
            
        /// <summary>
        /// From both itemIDs and weaponIDs
        /// </summary>
        public GameObject SpawnAnyItemTypePickup(string itemID, Vector3 position)
        {
            // GetAllItemIDs builds a fresh list on each call, so this check is linear in the item
            // count. Any ID not found among the items, including an unknown one, takes the weapon
            // path, where a missing prefab makes Instantiate throw.
            if (GetAllItemIDs().Contains(itemID))
            {
                return SpawnPickup(GetItemDataByID(itemID), position);
            }
            else
            {
                // The weapon prefab is copied first, so the pickup holds its own instance rather
                // than the asset.
                return SpawnPickup(GameObject.Instantiate(GetWeaponSystemPrefabByID(itemID)), position);
            }
        }

        /// <summary>
        /// Inspector context-menu action that discards any existing entries and writes fixed lists
        /// for Drive, Shield and Hull only.
        /// </summary>
        [ContextMenu("Fill DefaultStatsPerItemType Lists")]
        public void FillDefaultStatsPerItemTypeLists()
        {
            DefaultStatTypesForItems.Clear();

            DefaultStatTypesForItems.Add(new DefaultItemStatList()
            {
                ItemType = EquippableItemType.Drive,
                Stats = new List<StatType> { StatType.AngularSpeed, StatType.EngineForce, StatType.BoostCooldownTime, StatType.BoostImpulse },
            });

            DefaultStatTypesForItems.Add(new DefaultItemStatList()
            {
                ItemType = EquippableItemType.Shield,
                Stats = new List<StatType> { StatType.Shield, StatType.ShieldRegenerationAmount, StatType.ShieldRegenerationDelay },
            });

            DefaultStatTypesForItems.Add(new DefaultItemStatList()
            {
                ItemType = EquippableItemType.Hull,
                Stats = new List<StatType> { StatType.Health },
            });
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller alter the asset's data; an
        /// unmatched type gets a fresh empty list instead.
        /// </summary>
        public List<StatType> GetStatsForItemType(EquippableItemType itemType)
        {
            for (int i = 0; i < DefaultStatTypesForItems.Count; i++)
            {
                if (DefaultStatTypesForItems[i].ItemType == itemType)
                {
                    return DefaultStatTypesForItems[i].Stats;
                }
            }

            return new List<StatType>();
        }
    }
}

/// <summary>
/// Serializable wrapper whose implicit conversion lets it be passed wherever a string ID is
/// expected; a default value converts to null.
/// </summary>
[Serializable]
public struct ItemId
{
    public string ID;

    public static implicit operator string(ItemId id) => id.ID;
}
