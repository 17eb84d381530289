/*
 * Generation condition that passes when the account's stored entry count for one biome satisfies a
 * comparison. An empty ID, or one that GalaxyProgressDataManager does not know, logs an error and
 * fails.
 */
using System;
using UnityEngine;

[Serializable]
public class AccountBiomeRunCondition : GenerationConditionBase
{
    public string BiomeID;
    public ConditionCompareType CompareType;
    public int BiomeEnterCount;
    
    public override bool IsValid()
    {
        if (string.IsNullOrEmpty(BiomeID))
        {
            Debug.LogError("SDError - AccountBiomeRunCondition - invalid BiomeID - empty or null");
            return false;
        }
        if(!GalaxyProgressDataManager.Instance.HasBiomeID(BiomeID))
        {
            Debug.LogError("SDError - AccountBiomeRunCondition - invalid BiomeID \"" + BiomeID + "\" - does not exist");
            return false;
        }

        int globalCount = AccountReferenceManager.Instance.GlobalProgressionManager.Data.GetBiomeEnterCount(BiomeID);
        // The stored count is the left operand. With Greater and a BiomeEnterCount of 3, a count
        // of 4 passes and a count of 3 fails.
        return globalCount.Compare(CompareType, BiomeEnterCount);
    }
}
