using System;
using UnityEngine;

/// <summary>
/// Contains all informations about a given component
/// </summary>
[Serializable]
public class SharedWeaponDefinitionSlot : SharedWeaponPartSlot
{
    public WeaponDefinition DefinitionReference;

    // Event : called when defining part durability changes
    public SafeEvent<SharedWeaponDefinitionSlot, int, int, int> OnDurabilityChanged = new SafeEvent<SharedWeaponDefinitionSlot, int, int, int>();

    public SharedWeaponDefinitionSlot(WeaponDefinition definition) : base(definition)
    {
        DefinitionReference = definition;
    }

    public override BaseWeaponPart PartData
    {
        get
        {
            return DefinitionReference;
        }
    }

    // There is always some kind of ownership problem, it seems. Here, we want to know which
    // instance has break.
    // But we only have the component index while we traverse the shared progression list
    public int UpdateDurability(int dataIndex, int durabilityChange)
    {
        // Unlike the component slot, an infinite definition fires no OnDurabilityChanged.
        PartInstanceOwnershipData ownershipData = OwnershipData[dataIndex];

        // Only update the durability for non infinite progressions
        if (IsInfinite == true)
        {
            return ownershipData.CurrentDurability;
        }

        int previousDurability = ownershipData.CurrentDurability;
        ownershipData.CurrentDurability += durabilityChange;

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
