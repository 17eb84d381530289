using System;
using UnityEngine;

/// <summary>
/// Contains all informations about a given component
/// </summary>
[Serializable]
public class SharedWeaponComponentSlot : SharedWeaponPartSlot
{
    public WeaponComponent ComponentReference;

    // Event : called when defining part durability changes
    public SafeEvent<SharedWeaponComponentSlot, int, int, int> OnDurabilityChanged = new SafeEvent<SharedWeaponComponentSlot, int, int, int>();

    public SharedWeaponComponentSlot(WeaponComponent component) : base(component)
    {
        ComponentReference = component;
    }

    public override BaseWeaponPart PartData
    {
        get
        {
            return ComponentReference;
        }
    }

    // There is always some kind of ownership problem, it seems. Here, we want to know which
    // instance has break.
    // But we only have the component index while we traverse the shared progression list
    public int UpdateDurability(int dataIndex, int durabilityChange)
    {
        // PartInstanceOwnershipData is changed through this reference, so the list entry itself
        // gets the new durability.
        PartInstanceOwnershipData ownershipData = OwnershipData[dataIndex];

        // Only update the durability for non infinite progressions (but don't return, it will count as an "update break" for
        // the other instances (same behavior as equipped instances).
        int previousDurability = ownershipData.CurrentDurability;

        // Infinite parts keep their durability but still fire the event and return the value,
        // unlike definition slots, which return early.
        if (IsInfinite == false)
        {
            ownershipData.CurrentDurability += durabilityChange;
        }

        OnDurabilityChanged.Invoke(this, dataIndex, previousDurability, ownershipData.CurrentDurability);

        return ownershipData.CurrentDurability;
    }

    public void UpdateAllDurabilities(int durabilityChange)
    {
        for (int i = 0; i < OwnershipData.Count; i++)
        {
            UpdateDurability(i, durabilityChange);
        }
    }
}
