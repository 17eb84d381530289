/*
 * Read-only view of one component instance in the shared pool: the constructor resolves the
 * player's pool entry index and instance index into the shared slot and that instance's ownership
 * data, and the properties read through them. Both indices must be valid at construction.
 */
using UnityEngine;

public class WeaponComponentInstance
{
    SharedWeaponComponentSlot _sharedSlot;

    PlayerOwnershipData _playerOwnershipData;
    PartInstanceOwnershipData _ownershipData;

    public SharedWeaponComponentSlot Slot { get { return _sharedSlot; } }
    public WeaponComponent Component { get { return _sharedSlot.ComponentReference; } }

    public WeaponComponentInstance(PlayerOwnershipData pod)
    {
        _playerOwnershipData = pod;
        _sharedSlot = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponComponentList[_playerOwnershipData.SharedListIndex];
        _ownershipData = _sharedSlot.OwnershipData[_playerOwnershipData.ComponentOwnershipDataIndex];
    }

    public float DurabilityFactor
    {
        get
        {
            // Remaining over full durability, so 30 of 120 gives 0.25.
            return (DurabilityRemaining * 1f / Component.Durability);
        }
    }
    public bool HasInfiniteDurability { get { return _sharedSlot.IsInfinite; } }
    public PartInstanceOwnershipData OwnershipData { get { return _ownershipData; } }
    public int DurabilityRemaining { get { return _ownershipData.CurrentDurability; } }
}
