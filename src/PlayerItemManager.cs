/*
 * Equips items into slots and returns whatever the slot held before. While SpawnOnUnequip is set,
 * a removed item is dropped as a pickup at this object's position.
 */
using UnityEngine;

using StatSystem;
public class PlayerItemManager : StatEntityItemManager {

    [HideInInspector]
    public bool SpawnOnUnequip = true;

    public override void Cache( TargetInterface targetInterface ) {
        base.Cache( targetInterface );
    }

    public EquippableItem EquipItem( EquippableItem item ) {
        return EquipItem( item, GetSlot( item ) );
    }

    /// <summary>
    /// Maps an item type to the slot type one step higher in the enum: item type value 0 gives slot
    /// value 1.
    /// </summary>
    public EquippableItemSlotType GetSlot( EquippableItem item ) {
        return ( EquippableItemSlotType )( ( int )item.ItemType + 1 );
    }

    /// <summary>
    /// Unequips first, so the previous item is returned and possibly dropped before the new one
    /// goes in.
    /// </summary>
    public override EquippableItem EquipItem( EquippableItem item, EquippableItemSlotType slotType ) {
        EquippableItem result = UnequipItem( slotType );
        base.EquipItem( item, slotType );
        return result;
    }

    public override EquippableItem UnequipItem( EquippableItemSlotType slotType ) {
        EquippableItem item = base.UnequipItem( slotType );
        if ( SpawnOnUnequip && item != null ) {
            ItemDataManager.Instance.SpawnPickup( item, transform.position );
        }
        return item;
    }
}
