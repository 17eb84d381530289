/*
 * Serializable record of one part instance's owner player and slot, a free flag and its current
 * durability.
 */
using System;

[Serializable]
public class PartInstanceOwnershipData
{
    public int PlayerIndex;
    public int SlotIndex;
    public bool IsFree;

    public int CurrentDurability;

    public bool IsUnowned
    {
        // A PlayerIndex of -1 marks the instance as owned by no player.
        get { return PlayerIndex == -1; }
    }

    public PartInstanceOwnershipData(int playerIndex, int slotIndex, int currentDurability)
    {
        this.PlayerIndex = playerIndex;
        this.SlotIndex = slotIndex;
        this.CurrentDurability = currentDurability;
    }
}
