/*
 * Serializable pair of indices that links a player to a shared list position and an ownership
 * record.
 */
using System;

[Serializable]
public class PlayerOwnershipData
{
    public int SharedListIndex;
    public int ComponentOwnershipDataIndex;

    public PlayerOwnershipData(int listIndex, int componentOwnershipDataIndex)
    {
        this.SharedListIndex = listIndex;
        this.ComponentOwnershipDataIndex = componentOwnershipDataIndex;
    }
}
