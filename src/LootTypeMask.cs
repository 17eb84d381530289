/*
 * Bit mask of LootType flags; Random picks one set flag with equal odds.
 */
using System;
using UnityEngine;

[Serializable]
public struct LootTypeMask
{
    public int Value;
    
    private static Nullable<int> _lootTypeCount;

    public LootType Random()
    {
        if (!_lootTypeCount.HasValue)
        {
            _lootTypeCount = Enum.GetValues(typeof(LootType)).Length;
        }

        if (Value == 0)
            return LootType.None;

        // Only the low bits, up to the number of LootType values, are counted. Example: Value
        // 0b1010 gives flagCount 2, and a draw of 2 walks to bit 3 and returns (LootType)8.
        int flagCount = 0;
        for (int i = 0, iCount = _lootTypeCount.Value; i < iCount; i++)
            flagCount += (1 << i & Value) != 0 ? 1 : 0;

        int flagBaseIndex = UnityEngine.Random.Range(1, flagCount + 1);

        for (int i = 0; i < 32; i++)
        {
            flagBaseIndex -= ((1 << i & Value) != 0 ? 1 : 0);
            if (flagBaseIndex == 0) return (LootType)(1 << i);
        }

        return LootType.None;
    }
}
