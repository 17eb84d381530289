/*
 * Slot types are compared by value and hashed by their integer value through one shared comparer.
 * Each slot pairs a slot type with the item in it, and counts as empty while Item is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquippableItemSlotTypeComparer : IEqualityComparer<EquippableItemSlotType>
{
    public static EquippableItemSlotTypeComparer Comparer = new EquippableItemSlotTypeComparer();

    public bool Equals(EquippableItemSlotType x, EquippableItemSlotType y)
    {
        return x == y;
    }

    public int GetHashCode(EquippableItemSlotType x)
    {
        return (int)x;
    }
}

[Serializable]
public class EquippableItemSlot
{
    public EquippableItemSlotType SlotType;
    public EquippableItem Item;
    
    public bool HasItem => Item != null;
}
