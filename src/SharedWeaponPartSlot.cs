using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Contains all informations about a given component
/// </summary>
[Serializable]
public abstract class SharedWeaponPartSlot
{
    public List<PartInstanceOwnershipData> OwnershipData;

    public abstract BaseWeaponPart PartData
    {
        get;
    }

    protected GlobalProgressionManager.WeaponPartProgressData _partProgressDataReference;

    public SharedWeaponPartSlot(BaseWeaponPart part)
    {
        // The part's ID is looked up with the indexer, so it must exist in the progression data or
        // construction throws.
        _partProgressDataReference = AccountReferenceManager.Instance.GlobalProgressionManager.Data.WeaponProgressionData[part.ID];
        OwnershipData = new List<PartInstanceOwnershipData>();
    }

    public bool IsInfinite
    {
        get
        {
            // Researched parts count as infinite; a missing progression entry counts as finite.
            return _partProgressDataReference != null && _partProgressDataReference.IsResearched;
        }
    }

    // Check if there are free instance in the ownership list (used to determine
    // if a player can (try to) equip this shared progression
    public bool HasUnownedInstances
    {
        get
        {
            for (int i = 0; i < OwnershipData.Count; i++)
            {
                if (OwnershipData[i].IsUnowned)
                {
                    return true;
                }
            }

            return false;
        }
    }

    // Add the ownership information for a new instance
    public void AddOwnershipData(int playerIndex, int slotIndex)
    {
        // Each new copy starts at the part's base durability, whatever the copies already present
        // have.
        OwnershipData.Add(new PartInstanceOwnershipData(playerIndex, slotIndex, PartData.Durability));
    }
    #region Callbacks
    // Change the owner of the instance

    // This will update the ownership owner (this additionnal step is needed since
    // players can lose their owner status (when they have been equipped from another
    // player, for instance)
    // And to do that, they need to get back an index, that allows to access the correct data
    public void UpdateOwnershipData(int dataIndex, int playerIndex, int slotIndex)
    {
        // A stale index is logged and ignored instead of throwing, so the ownership change is
        // dropped.
        if (dataIndex < 0 || dataIndex >= OwnershipData.Count)
        {
            Debug.LogError("ARGUMENT OUT OF RANGE: dataIndex = " + dataIndex + ", OwnershipData.Count = " + OwnershipData.Count);
            return;
        }

        OwnershipData[dataIndex].PlayerIndex = playerIndex;
        OwnershipData[dataIndex].SlotIndex = slotIndex;
    }
    #endregion

    // Remove the ownership, i.e.for instance, destroy the instance
    // Equip the other instance with this same definition before removing, if possible ! (OR make sure
    // you have something else to equip)
    public void RemoveOwnershipData(int dataIndex)
    {
        // Every later entry shifts down; callers must push the index update to players afterwards.
        OwnershipData.RemoveAt(dataIndex);
    }
    #region Getters
    // Retrieve a free instances for our player. Return -1 if there are no free instance
    public int GetFirstFreeOwnershipDataIndex()
    {
        // Only logged; with an empty list the method goes on and returns -1.
        if (OwnershipData.Count == 0)
        {
            Debug.LogError("No free ownerships for a component claiming to have free slots? " + PartData.ID);
        }

        // If the progression is infinite
        // Here, we get the first free spot since
        // all free spots have the same value
        if (IsInfinite)
        {
            // For infinite parts any unowned copy will do, but one that is not IsFree is taken
            // first; if all are IsFree, the last unowned copy is returned.
            int firstFreeOwnershipDataIndex = -1;
            for (int i = 0; i < OwnershipData.Count; i++)
            {
                if (OwnershipData[i].IsUnowned)
                {
                    firstFreeOwnershipDataIndex = i;

                    if (!OwnershipData[i].IsFree)
                    {
                        break;
                    }
                }
            }

            return firstFreeOwnershipDataIndex;
        }
        else
        {
            int bestInstanceIndex = -1;
            // Starting at 0 skips copies at zero or below. Example: free copies at 3, 7 and 7 give
            // the first 7.
            float maxDurability = 0;
            for (int i = 0; i < OwnershipData.Count; i++)
            {
                if (OwnershipData[i].IsUnowned && OwnershipData[i].CurrentDurability > maxDurability)
                {
                    maxDurability = OwnershipData[i].CurrentDurability;
                    bestInstanceIndex = i;
                }
            }

            return bestInstanceIndex;
        }
    }
    #endregion
}
