/*
 * Read-only view of one definition instance in the shared pool: the constructor resolves the
 * player's pool entry index and instance index into the shared slot and that instance's ownership
 * data, and the properties read through them. Both indices must be valid at construction.
 */
using UnityEngine;

public class WeaponDefinitionInstance
{
    SharedWeaponDefinitionSlot _sharedSlot;

    PlayerOwnershipData _playerOwnershipData;
    PartInstanceOwnershipData _ownershipData;

    public SharedWeaponDefinitionSlot Slot { get { return _sharedSlot; } }
    public WeaponDefinition Definition { get { return _sharedSlot.DefinitionReference; } }
    public bool HasInfiniteDurability { get { return _sharedSlot.IsInfinite; } }

    public WeaponDefinitionInstance(PlayerOwnershipData pod)
    {
        _playerOwnershipData = pod;
        _sharedSlot = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.WeaponDefinitionList[_playerOwnershipData.SharedListIndex];
        _ownershipData = _sharedSlot.OwnershipData[_playerOwnershipData.ComponentOwnershipDataIndex];
    }

    public float DurabilityFactor
    {
        get
        {
            // Remaining over full durability, so 30 of 120 gives 0.25.
            return (DurabilityRemaining * 1f / Definition.Durability);
        }
    }

    public int DurabilityRemaining { get { return _ownershipData.CurrentDurability; } }
    public PartInstanceOwnershipData OwnershipData { get { return _ownershipData; } }
}
