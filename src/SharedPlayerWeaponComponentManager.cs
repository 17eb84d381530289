using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the list of shared progression data of weapon parts (that player can equip)
/// </summary>
[Serializable]
public class SharedPlayerWeaponComponentManager
{
    // Lists of part definitions and components that player can equip
    public List<SharedWeaponDefinitionSlot> WeaponDefinitionList = new List<SharedWeaponDefinitionSlot>();
    // The lists will be accessed using these dictionaries, for faster access
    private Dictionary<string, int> _weaponDefinitionIDToIndex = new Dictionary<string, int>();
    /// <summary>
    /// Parallel to the definition pair above: the dictionary maps a component ID to its position in
    /// this list, so every RemoveAt here must shift the stored indices above the removed one.
    /// </summary>
    public List<SharedWeaponComponentSlot> WeaponComponentList = new List<SharedWeaponComponentSlot>();
    private Dictionary<string, int> _weaponComponentIDToIndex = new Dictionary<string, int>();

    // Subscribe to determine when a part is added to the inventory.
    // Typically means it has been created
    public SafeEvent<BaseWeaponPart, PlayerOwnershipData> OnWeaponPartAdded = new SafeEvent<BaseWeaponPart, PlayerOwnershipData>();
    /// <summary>
    /// Raised before the broken copy is swapped out or removed, so listeners still see the old
    /// shared and ownership indices.
    /// </summary>
    public SafeEvent<PlayerOwnershipData> OnAnyPlayerWeaponComponentBreak = new SafeEvent<PlayerOwnershipData>();
    public SafeEvent<int, int> OnPlayerEquippedWeaponPart = new SafeEvent<int, int>();

    // When adding or removing more than one part at once,
    // we don't want to trigger the empty slot check (remove/add bundle of "free-for-all instances" that
    // will be occupy by the players themself for instance)
    private bool _canCheckEmptySlots = true;

    #region Main functions

    /// <summary>
    /// Reinitializes the existing item
    /// </summary>
    public void Clear()
    {
        // Only the lists and index maps are reset; players holding PlayerOwnershipData references
        // keep indices that no longer point anywhere.
        WeaponDefinitionList.Clear();
        _weaponDefinitionIDToIndex.Clear();
        WeaponComponentList.Clear();
        _weaponComponentIDToIndex.Clear();
    }

    // Remove the ownership of parts
    public void DisownParts()
    {
        // Each copy is marked unowned with player index -1, which is the value IsUnowned and the
        // removal paths treat as "no player to unequip".
        for (int i = 0; i < WeaponDefinitionList.Count; i++)
        {
            SharedWeaponDefinitionSlot slot = WeaponDefinitionList[i];

            for (int j = 0; j < slot.OwnershipData.Count; j++)
            {
                slot.OwnershipData[j].PlayerIndex = -1;
            }
        }

        for (int i = 0; i < WeaponComponentList.Count; i++)
        {
            SharedWeaponComponentSlot slot = WeaponComponentList[i];

            for (int j = 0; j < slot.OwnershipData.Count; j++)
            {
                slot.OwnershipData[j].PlayerIndex = -1;
            }
        }
    }

    // Go check for player with missing slots, if someone can equip a free item from the list
    // This method is called when free items are added to the list
    private void UpdateCheckEmptySlots(bool isWeaponDefinition)
    {
        // Stays false while a bulk removal runs, so half-removed slots are never offered to
        // players; the removal methods call this again once the flag is back to true.
        if (_canCheckEmptySlots)
        {
            if (isWeaponDefinition)
            {
                bool hasFreeDefinition = false;

                // Definitions only need a yes/no, since any definition fits the definition slot;
                // components are split by type below because each player slot accepts only some
                // types.
                for (int i = 0; i < WeaponDefinitionList.Count; i++)
                {
                    if (WeaponDefinitionList[i].HasUnownedInstances)
                    {
                        hasFreeDefinition = true;
                        break;
                    }
                }

                PlayerReferenceManager.Instance.ForeachActivePlayer((pd) =>
                {
                    PlayerInterface playerInterface = pd.SessionData.Interface;
                    if (playerInterface != null)
                    {
                        playerInterface.PlayerWeaponComponentManager.CheckEmptySlotsDefinition(hasFreeDefinition);
                    }
                });
            }
            else
            {
                List<WeaponComponentType> freeComponentTypes= new List<WeaponComponentType>();

                for (int i = 0; i < WeaponComponentList.Count; i++)
                {
                    SharedWeaponComponentSlot slot = WeaponComponentList[i];
                    // Each type is listed once, however many slots or free copies share it.
                    if (slot.HasUnownedInstances && !freeComponentTypes.Contains(slot.ComponentReference.Type))
                    {
                        freeComponentTypes.Add(slot.ComponentReference.Type);
                    }
                }

                PlayerReferenceManager.Instance.ForeachActivePlayer((pd) =>
                {
                    PlayerInterface playerInterface = pd.SessionData.Interface;
                    if (playerInterface != null)
                    {
                        playerInterface.PlayerWeaponComponentManager.CheckEmptySlotsComponent(freeComponentTypes);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Add a definition to the list
    /// </summary>
    public void AddWeaponDefinition(WeaponDefinition definition)
    {
        // Player index -1 adds the copy as a free instance that any player can claim.
        AddWeaponDefinition(definition, -1);
    }

    /// <summary>
    /// Add a component to the list
    /// </summary>
    public PlayerOwnershipData AddWeaponComponent(WeaponComponent component)
    {
        // Both -1 values add an unowned copy with no player slot attached.
        return AddWeaponComponent(component, -1, -1);
    }

    /// <summary>
    /// Add a definition to the list, with an ownership (either player owned it, or was not added from an existing instance)
    /// </summary>
    public PlayerOwnershipData AddWeaponDefinition(WeaponDefinition definition, int playerIndex)
    {
        int definitionIndex;
        SharedWeaponDefinitionSlot definitionSlot;

        // One shared slot per ID: a second copy of the same definition adds an ownership entry to
        // the existing slot, it does not add a list entry.
        if (_weaponDefinitionIDToIndex.ContainsKey(definition.ID))
        {
            // Get the added definition's index from the shared list, using the dictionary
            definitionIndex = _weaponDefinitionIDToIndex[definition.ID];
            // Get the corresponding slot
            definitionSlot = WeaponDefinitionList[definitionIndex];
        }
        else
        {
            // Else, create a new slot for this definition
            definitionSlot = new SharedWeaponDefinitionSlot(definition);

            // Add this new slot to the indices dictionary
            WeaponDefinitionList.Add(definitionSlot);
            // Get its index
            definitionIndex = WeaponDefinitionList.Count - 1;

            // Add an entry for this definition
            // N.B.: we keep this dictionary's key as the definition's ID
            // Even if we use indices to access the sharedWeaponDefinition list,
            // the same instance CAN exist, in different spots of the list, because several players
            // can have different slots with the same part

            // BUT we don't care about this conundrum for the dictionary : if we try to access the
            // slot of an equipped part that exist in several spots, we know it's a free instance !
            _weaponDefinitionIDToIndex.Add(definition.ID, definitionIndex);
        }

        // Add the ownership status for this instance
        definitionSlot.AddOwnershipData(playerIndex, -1);

        // Update empty slot check
        UpdateCheckEmptySlots(true);

        // Then we return a reference to PlayerData, so that players can access again the shared
        // list item related to their instance
        PlayerOwnershipData dataReference = new PlayerOwnershipData(definitionIndex, definitionSlot.OwnershipData.Count - 1);

        // Thanks to the sharedIndex !
        // Call event
        OnWeaponPartAdded.Invoke(definition, dataReference);

        // The returned pair stays valid only until an earlier entry is removed; the removal
        // methods push index updates to every player to keep it current.
        return dataReference;
    }

    /// <summary>
    /// Add a component to the list, with an ownership (either player owned it, or was not added from an existing instance)
    /// </summary>
    public PlayerOwnershipData AddWeaponComponent(WeaponComponent component, int playerIndex, int slotIndex)
    {
        // Same as above
        int componentIndex = -1;
        SharedWeaponComponentSlot componentSlot;

        // Same shape as the definition path: reuse the slot for a known ID, else append one and
        // record its index.
        if (_weaponComponentIDToIndex.ContainsKey(component.ID))
        {
            componentIndex = _weaponComponentIDToIndex[component.ID];
            componentSlot = WeaponComponentList[componentIndex];
        }
        else
        {
            componentSlot = new SharedWeaponComponentSlot(component);
            WeaponComponentList.Add(componentSlot);
            componentIndex = WeaponComponentList.Count - 1;
            _weaponComponentIDToIndex.Add(component.ID, componentIndex);
        }

        // Player and slot indices of -1 mean the copy is free; a slot index is needed here because
        // a player can hold several components in different slots.
        componentSlot.AddOwnershipData(playerIndex, slotIndex);
        UpdateCheckEmptySlots(false);
        PlayerOwnershipData dataReference = new PlayerOwnershipData(componentIndex, componentSlot.OwnershipData.Count - 1);
        OnWeaponPartAdded.Invoke(component, dataReference);

        return dataReference;
    }

    /// <summary>
    /// Make the progression infinite for the given item
    /// </summary>
    public void UpdateInfiniteDurabilityStatus(string id)
    {
        int index;
        if (_weaponDefinitionIDToIndex.TryGetValue(id, out index))
        {
            SharedWeaponDefinitionSlot slot = WeaponDefinitionList[index];
            // A change of 0 leaves durability as it is but still fires OnDurabilityChanged on
            // component slots, so listeners refresh; definition slots return early when the part
            // is infinite and fire nothing.
            slot.UpdateAllDurabilities(0);
        }
        else if (_weaponComponentIDToIndex.TryGetValue(id, out index))
        {
            SharedWeaponComponentSlot slot = WeaponComponentList[index];
            slot.UpdateAllDurabilities(0);
        }
    }
    #endregion

    #region Callbacks for event subscription

    /// <summary>
    /// Update the weapon component slot data (both this item in the manager, and the player's equipped instance) when a durability change is registered
    /// </summary>
    public void ChangeDurabilityForDefinition(PlayerOwnershipData playerData, int change)
    {
        int sharedListIndex = playerData.SharedListIndex;
        int componentDataIndex = playerData.ComponentOwnershipDataIndex;

        // Only logged; a negative index still reaches the list access below and throws.
        if (sharedListIndex < 0)
        {
            Debug.LogError("Shared list index is < 0: " + sharedListIndex);
        }

        // Handle progression
        if (WeaponDefinitionList.Count > sharedListIndex)
        {
            SharedWeaponDefinitionSlot slot = WeaponDefinitionList[sharedListIndex];

            int newDurability = slot.UpdateDurability(componentDataIndex, change);

            // Zero or below counts as broken; an infinite definition never changes durability, so
            // it only breaks if it was already at zero.
            if (newDurability <= 0)
            {
                PartInstanceOwnershipData ownershipData = slot.OwnershipData[componentDataIndex];
                // Assumes the broken copy has an owner; a copy with player index -1 would make
                // GetPlayer fail here.
                PlayerWeaponComponentManager PWCM = PlayerReferenceManager.Instance.GetPlayer(ownershipData.PlayerIndex).SessionData.Interface.PlayerWeaponComponentManager;
                {
                    bool hasNoRemainingDefinition = true;
                    // Try to equip a new definition (the first unbroken definition found)
                    for (int i = 0; i < slot.OwnershipData.Count; i++)
                    {
                        // The broken copy itself is skipped; the first other free copy of the same
                        // definition is equipped before the broken one is removed.
                        if (i != componentDataIndex && slot.OwnershipData[i].IsUnowned)
                        {
                            hasNoRemainingDefinition = false;
                            PWCM.Equip(true, slot.DefinitionReference.ID, sharedListIndex, -1);
                            break;
                        }
                    }

                    if (hasNoRemainingDefinition)
                    {
                        // No spare copy of this definition, so the player moves on to another
                        // definition.
                        PWCM.NextWeaponDefinition();
                    }
                }

                // Runs after the replacement is equipped so the player never has an empty slot
                // mid-swap; this call shifts the indices of the player's new copy too.
                RemoveDefinitionOwnershipData(sharedListIndex, componentDataIndex);

                // Go check if someone can get this new free instance
                UpdateCheckEmptySlots(true);
            }
        }
    }

    /// <summary>
    /// Update the weapon component slot data (both this item in the manager, and the player's equipped instance) when a durability change is registered
    /// </summary>
    public void ChangeDurabilityForComponent(PlayerOwnershipData playerData, int change)
    {
        // Any exception during the break and swap is logged and swallowed, so a failed swap can
        // leave the broken copy in the list.
        try
        {
            int sharedListIndex = playerData.SharedListIndex;
            int componentDataIndex = playerData.ComponentOwnershipDataIndex;

            // Handle progression
            if (WeaponComponentList.Count > sharedListIndex)
            {
                SharedWeaponComponentSlot slot = WeaponComponentList[sharedListIndex];
                int newDurability = slot.UpdateDurability(componentDataIndex, change);

                if (newDurability <= 0)
                {
                    // Raised even for infinite components, since UpdateDurability there still
                    // returns the current value.
                    OnAnyPlayerWeaponComponentBreak.Invoke(playerData);

                    PartInstanceOwnershipData ownershipData = slot.OwnershipData[componentDataIndex];
                    PlayerData p = PlayerReferenceManager.Instance.GetPlayer(ownershipData.PlayerIndex);
                    PlayerWeaponComponentManager PWCM = p.SessionData.Interface.PlayerWeaponComponentManager;

                    {
                        bool hasNoRemainingDefinition = true;
                        // Try to equip a new component (the first unbroken component found)
                        for (int i = 0; i < slot.OwnershipData.Count; i++)
                        {
                            if (i != componentDataIndex && slot.OwnershipData[i].IsUnowned)
                            {
                                hasNoRemainingDefinition = false;
                                PWCM.Equip(false, slot.ComponentReference.ID, sharedListIndex, -1);
                                break;
                            }
                        }

                        if (hasNoRemainingDefinition)
                        {
                            // The second argument is passed as true; the player's slot index says
                            // which component slot has to be refilled.
                            PWCM.NextWeaponComponent(ownershipData.SlotIndex, true);
                        }
                    }

                    // Removes after the replacement is equipped, so the player's equipped copy
                    // gets shifted indices from this call.
                    RemoveComponentOwnershipData(sharedListIndex, componentDataIndex);
                }
            }
        } catch (Exception e)
        {
            Debug.LogError("NULL REF DURABILITY EXCEPTION : " + e);
        }
    }

    /// <summary>
    /// Subscribe to durability changes for a definition or a component
    /// </summary>
    public void SubscribeOnDefinitionDurabilityChanged(PlayerOwnershipData ownershipData, Action<SharedWeaponDefinitionSlot, int, int, int> callback)
    {
        // No bounds check: an index left stale by a removal either throws or subscribes to another
        // part's slot.
        int index = ownershipData.SharedListIndex;
        SharedWeaponDefinitionSlot slot = WeaponDefinitionList[index];
        slot.OnDurabilityChanged.AddListener(callback);
    }

    /// <summary>
    /// Subscribe to durability changes for a definition or a component
    /// </summary>
    public void SubscribeOnComponentDurabilityChanged(PlayerOwnershipData ownershipData, Action<SharedWeaponComponentSlot, int, int, int> callback)
    {
        int index = ownershipData.SharedListIndex;
        SharedWeaponComponentSlot slot = WeaponComponentList[index];
        slot.OnDurabilityChanged.AddListener(callback);
    }

    /// <summary>
    /// Unsubscribe to durability changes for a definition or a component
    /// </summary>
    public void UnsubscribeOnDurabilityChanged(PlayerOwnershipData ownershipData, Action<SharedWeaponDefinitionSlot, int, int, int> callback)
    {
        int index = ownershipData.SharedListIndex;
        SharedWeaponDefinitionSlot slot = WeaponDefinitionList[index];
        slot.OnDurabilityChanged.RemoveListener(callback);
    }

    /// <summary>
    /// Unsubscribe to durability changes for a definition or a component
    /// </summary>
    public void UnsubscribeOnDurabilityChanged(PlayerOwnershipData ownershipData, Action<SharedWeaponComponentSlot, int, int, int> callback)
    {
        int index = ownershipData.SharedListIndex;
        SharedWeaponComponentSlot slot = WeaponComponentList[index];
        slot.OnDurabilityChanged.RemoveListener(callback);
    }

    /// <summary>
    /// Remove the ownership and update all informations about other instances that may have been modified since
    /// </summary>
    public void RemoveDefinitionOwnershipData(int sharedListDefinitionIndex, int instanceIndex)
    {
        // The owner is unequipped first, while OwnershipData still has the entry and its player
        // index.
        SharedWeaponDefinitionSlot slot = WeaponDefinitionList[sharedListDefinitionIndex];

        if (slot.OwnershipData[instanceIndex].PlayerIndex != -1)
        {
            PlayerReferenceManager.Instance.GetPlayer(slot.OwnershipData[instanceIndex].PlayerIndex).SessionData.Interface.PlayerWeaponComponentManager.Unequip(-1);
        }
        // Every later entry in this slot moves down by one, so players' ownership indices above
        // instanceIndex must shift too.
        slot.RemoveOwnershipData(instanceIndex);

        // Update index of other instances for all players
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pdata) => pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdatePartOwnershipIndicesFromRemoval(true, instanceIndex, sharedListDefinitionIndex));

        // Delete shared list entry if no more instance (all broken)
        if (slot.OwnershipData.Count == 0)
        {
            // Update sharedListIndex for all players
            PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pdata) => pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdateSharedListIndicesFromRemoval(true, sharedListDefinitionIndex));

            // Players are told before RemoveAt, so they adjust against the old layout; after it
            // every entry above the removed index moves down by one.
            WeaponDefinitionList.RemoveAt(sharedListDefinitionIndex);
            _weaponDefinitionIDToIndex.Remove(slot.DefinitionReference.ID);

            //Update the index in the dictionary
            foreach (SharedWeaponDefinitionSlot sharedSlot in WeaponDefinitionList)
            {
                // Example: removing index 2 from [A,B,C,D] turns D's stored index 3 into 2, while
                // A and B stay at 0 and 1.
                if (_weaponDefinitionIDToIndex[sharedSlot.DefinitionReference.ID] > sharedListDefinitionIndex) // Since we must use definition ID to determine the component index (because several instances can be in different spots of the sharedSlot list)
                {
                    _weaponDefinitionIDToIndex[sharedSlot.DefinitionReference.ID]--;
                }
            }
        }

        // Runs whether or not the list entry was deleted, so players can pick up any copy that was
        // freed.
        UpdateCheckEmptySlots(true);
    }

    /// <summary>
    /// Remove the ownership and update all informations about other instances that may have been modified since
    /// </summary>
    public void RemoveComponentOwnershipData(int sharedListComponentIndex, int instanceIndex)
    {
        SharedWeaponComponentSlot slot = WeaponComponentList[sharedListComponentIndex];

        if (slot.OwnershipData[instanceIndex].PlayerIndex != -1)
        {
            // Components use the stored slot index so only the matching player slot is cleared;
            // definitions pass -1.
            PlayerReferenceManager.Instance.GetPlayer(slot.OwnershipData[instanceIndex].PlayerIndex).SessionData.Interface.PlayerWeaponComponentManager.Unequip(slot.OwnershipData[instanceIndex].SlotIndex);
        }
        slot.RemoveOwnershipData(instanceIndex);

        // Update index of other instances for all players
        PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pdata) => pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdatePartOwnershipIndicesFromRemoval(false, instanceIndex, sharedListComponentIndex));

        // Delete shared list entry if no more instance (all broken)
        if (slot.OwnershipData.Count == 0)
        {
            // Update sharedListIndex for all players
            PlayerReferenceManager.Instance.ForeachActivePlayerInterface((pdata) => pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdateSharedListIndicesFromRemoval(false, sharedListComponentIndex));

            WeaponComponentList.RemoveAt(sharedListComponentIndex);
            _weaponComponentIDToIndex.Remove(slot.ComponentReference.ID);

            //Update the index in the dictionary
            foreach (SharedWeaponComponentSlot sharedSlot in WeaponComponentList)
            {
                if (_weaponComponentIDToIndex[sharedSlot.ComponentReference.ID] > sharedListComponentIndex) // Since we must use definition ID to determine the component index (because several instances can be in different spots of the sharedSlot list)
                {
                    _weaponComponentIDToIndex[sharedSlot.ComponentReference.ID]--;
                }
            }
        }

        UpdateCheckEmptySlots(false);
    }


    /// <summary>
    /// Use when we change the ownership (other player took our slot or we took someone else's)
    /// </summary>
    public void SetWeaponDefinitionOwner(PlayerOwnershipData playerData, int playerIndex, int slotIndex = -1)
    {
        // Only the owner changes here; the copy's indices, and so the caller's
        // PlayerOwnershipData, stay the same.
        WeaponDefinitionList[playerData.SharedListIndex].UpdateOwnershipData(playerData.ComponentOwnershipDataIndex, playerIndex, slotIndex);

        UpdateCheckEmptySlots(true);
    }

    /// <summary>
    /// Use when we change the ownership (other player took our slot or we took someone else's)
    /// </summary>
    public void SetWeaponComponentOwner(PlayerOwnershipData playerData, int playerIndex, int slotIndex = -1)
    {
        WeaponComponentList[playerData.SharedListIndex].UpdateOwnershipData(playerData.ComponentOwnershipDataIndex, playerIndex, slotIndex);

        UpdateCheckEmptySlots(false);
    }
    #endregion

    #region Accessors

    public SharedWeaponDefinitionSlot GetDefinitionAtIndex(int index)
    {
        return WeaponDefinitionList[index];
    }

    public SharedWeaponComponentSlot GetComponentAtIndex(int index)
    {
        return WeaponComponentList[index];
    }

    /// <summary>
    /// Returns quietly on a bad index. With count at -1 or 0 every free copy is removed; a positive
    /// count caps removals at that number.
    /// </summary>
    public void RemoveDefinitionAtIndex(int sharedListDefinitionIndex, bool removeOnlyFreeDefinitions = true, int count = -1)
    {
        // Index is wrong
        if (sharedListDefinitionIndex < 0 || sharedListDefinitionIndex >= WeaponDefinitionList.Count)
        {
            return;
        }

        // Prevents checking empty slots (to avoid giving this item to another player (if we want to clear objects, for instance)
        _canCheckEmptySlots = false;

        SharedWeaponDefinitionSlot slot = WeaponDefinitionList[sharedListDefinitionIndex];

        // If it's forced, remove it from the equipped slots
        if (removeOnlyFreeDefinitions == false)
        {
            // Owned copies are only unequipped here, not deleted; the loop below removes copies
            // that are unowned.
            for (int i = 0; i < slot.OwnershipData.Count; i++)
            {
                PartInstanceOwnershipData ownershipData = slot.OwnershipData[i];

                if (!ownershipData.IsUnowned)
                {
                    PlayerReferenceManager.Instance.GetPlayer(ownershipData.PlayerIndex).SessionData.Interface.PlayerWeaponComponentManager.Unequip(-1);
                }
            }
        }

        // Update empty slot check
        bool updateEmptySlotCheck = false;
        int removeCount = 0;

        // Remove the free definitions
        for (int i = slot.OwnershipData.Count - 1; i >= 0; --i)
        {
            if (slot.OwnershipData[i].IsUnowned)
            {
                updateEmptySlotCheck = true;
                slot.RemoveOwnershipData(i);

                // Update index of other instances for all players
                PlayerReferenceManager.Instance.ForeachActivePlayer((pdata) => { if (pdata.SessionData.Interface != null) { pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdatePartOwnershipIndicesFromRemoval(true, i, sharedListDefinitionIndex); } });

                // Stop if we've delete a certain amount of items
                if (count > 0)
                {
                    removeCount++;

                    if (removeCount >= count)
                    {
                        break;
                    }
                }
            }
        }

        // Delete shared list entry if no more instance (all broken)
        if (slot.OwnershipData.Count == 0)
        {
            // Update sharedListIndex for all players
            PlayerReferenceManager.Instance.ForeachActivePlayer((pdata) => { if (pdata.SessionData.Interface != null) { pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdateSharedListIndicesFromRemoval(true, sharedListDefinitionIndex); } });

            WeaponDefinitionList.RemoveAt(sharedListDefinitionIndex);
            _weaponDefinitionIDToIndex.Remove(slot.DefinitionReference.ID);

            //Update the index in the dictionary
            foreach (SharedWeaponDefinitionSlot sharedSlot in WeaponDefinitionList)
            {
                if (_weaponDefinitionIDToIndex[sharedSlot.DefinitionReference.ID] > sharedListDefinitionIndex) // Since we use definition ID to determine the component index (because several instances can be in different spots of the sharedSlot list)
                {
                    _weaponDefinitionIDToIndex[sharedSlot.DefinitionReference.ID]--;
                }
            }
        }

        // Turned back on before the check below, otherwise UpdateCheckEmptySlots would do nothing.
        _canCheckEmptySlots = true;

        // Note : we moved this code to the bottom, so that the empty slot check is executed after
        if (updateEmptySlotCheck)
        {
            UpdateCheckEmptySlots(true);
        }
    }

    /// <summary>
    /// Same steps as RemoveDefinitionAtIndex, but owners are unequipped by their own slot index.
    /// </summary>
    public void RemoveComponentAtIndex(int sharedListComponentIndex, bool removeOnlyFreeComponents = true, int count = -1)
    {
        // Index is wrong
        if (sharedListComponentIndex < 0 || sharedListComponentIndex >= WeaponComponentList.Count)
        {
            return;
        }

        // Prevents checking empty slots (to avoid giving this item to another player (if we want to clear objects, for instance)
        _canCheckEmptySlots = false;

        SharedWeaponComponentSlot slot = WeaponComponentList[sharedListComponentIndex];

        // If it's forced, remove it from the equipped slots
        if (removeOnlyFreeComponents == false)
        {
            for (int i = 0; i < slot.OwnershipData.Count; i++)
            {
                PartInstanceOwnershipData ownershipData = slot.OwnershipData[i];

                if (!ownershipData.IsUnowned)
                {
                    PlayerReferenceManager.Instance.GetPlayer(ownershipData.PlayerIndex).SessionData.Interface.PlayerWeaponComponentManager.Unequip(ownershipData.SlotIndex);
                }
            }
        }

        // Update empty slot check
        bool updateEmptySlotCheck = false;
        int removeCount = 0;

        // Backwards for the same reason as the definition loop: removals do not shift entries
        // still to be visited.
        for (int i = slot.OwnershipData.Count - 1; i >= 0; --i)
        {
            if (slot.OwnershipData[i].IsUnowned)
            {
                updateEmptySlotCheck = true;
                slot.RemoveOwnershipData(i);

                // Update index of other instances for all players
                PlayerReferenceManager.Instance.ForeachActivePlayer((pdata) => { if (pdata.SessionData.Interface != null) { pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdatePartOwnershipIndicesFromRemoval(false, i, sharedListComponentIndex); } });

                // Stop if we've delete a certain amount of items
                if (count > 0)
                {
                    removeCount++;

                    if (removeCount >= count)
                    {
                        break;
                    }
                }
            }
        }

        // Delete shared list entry if no more instance (all broken)
        if (slot.OwnershipData.Count == 0)
        {
            // Update sharedListIndex for all players
            PlayerReferenceManager.Instance.ForeachActivePlayer((pdata) => { if (pdata.SessionData.Interface != null) { pdata.SessionData.Interface.PlayerWeaponComponentManager.UpdateSharedListIndicesFromRemoval(false, sharedListComponentIndex); } });

            WeaponComponentList.RemoveAt(sharedListComponentIndex);
            _weaponComponentIDToIndex.Remove(slot.ComponentReference.ID);

            //Update the index in the dictionary
            foreach (SharedWeaponComponentSlot sharedSlot in WeaponComponentList)
            {
                if (_weaponComponentIDToIndex[sharedSlot.ComponentReference.ID] > sharedListComponentIndex) // Since we must use definition ID to determine the component index (because several instances can be in different spots of the sharedSlot list)
                {
                    _weaponComponentIDToIndex[sharedSlot.ComponentReference.ID]--;
                }
            }
        }

        _canCheckEmptySlots = true;

        // Note : we moved this code to the bottom, so that the empty slot check is executed after
        if (updateEmptySlotCheck)
        {
            UpdateCheckEmptySlots(false);
        }
    }

    public bool HasDefinitionAvailable()
    {
        for (int i = 0; i < WeaponDefinitionList.Count; i++)
        {
            SharedWeaponDefinitionSlot slot = WeaponDefinitionList[i];

            if (slot.HasUnownedInstances)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasComponentsAvailableForSlot(WeaponComponentSlot slot)
    {
        for (int i = 0; i < WeaponComponentList.Count; i++)
        {
            SharedWeaponComponentSlot sharedSlot = WeaponComponentList[i];

            // A free copy counts only if its type is one the given slot allows.
            if (sharedSlot.HasUnownedInstances && slot.AllowedTypes.Contains(sharedSlot.ComponentReference.Type))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Retrieve the index of the item of which the ID is the first parameter
    /// </summary>
    public int GetIndexOfDefinitionID(string id)
    {
        // Returns -1 for an unknown ID, which every caller must check before using it as a list
        // index.
        if (_weaponDefinitionIDToIndex.ContainsKey(id))
        {
            return _weaponDefinitionIDToIndex[id];
        }

        return -1;
    }

    /// <summary>
    /// Retrieve the index of the item of which the ID is the first parameter
    /// </summary>
    public int GetIndexOfComponentID(string id)
    {
        if (_weaponComponentIDToIndex.ContainsKey(id))
        {
            return _weaponComponentIDToIndex[id];
        }

        return -1;
    }
    #endregion
}
