/*
 * Holds a weighted list of drop definitions and turns it into per-drop chances for LootTable
 * rolls. GetChances starts from each drop's RelativeChance and applies, in order, the table
 * entry's weight, a multiplier when every drop is researched, a galaxy progress gate, a research
 * multiplier and an all-players-equipped exclusion, then normalizes. With UseLootManagerMemory it
 * also moves the weight of drops already rolled in this galaxy onto drops not yet rolled. The
 * result has one value per Drops entry, in the same order, which GetIDAtIndex relies on.
 */
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using Utilities;

[CreateAssetMenu(fileName = "Loot Class", menuName = "Data/Loot/Loot Class")]
public class LootClass : ScriptableObject
{
    [Header("Additional drop options")]
    public bool UseLootManagerMemory = false;
    
    [Header("Specific")]
    public bool CheckAllPlayersEquipped = false;
    public LootPlayerEquipCheckAbstract LootPlayerEquipCheck = null;
    /// <summary>
    /// Multiplies a gated drop's chance once progress has passed its MinGalaxyIndex.
    /// </summary>
    public float GalaxyPassedChanceMultiplier = 1f;
    
    [Header("DATA")]
    public List<LootDropDefinition> Drops = new List<LootDropDefinition>();

    /// <summary>
    /// Outside play mode or a gameplay scene this returns int.MaxValue. No gated drop is then
    /// zeroed, and every gated drop gets GalaxyPassedChanceMultiplier.
    /// </summary>
    public static int GetProgressIndex()
    {
        if (!Application.isPlaying) return int.MaxValue;
        if (!SceneDataManager.Instance.IsGameplayScene()) return int.MaxValue;

        return GalaxyProgressRuntimeManager.Instance.GetRealGalaxyIndexBecauseSkips();
    }

    /// <summary>
    /// True for an empty Drops list.
    /// </summary>
    private bool IsAllResearched()
    {
        for (int i = 0, iCount = Drops.Count; i < iCount; i++)
        {
            if (!AccountReferenceManager.Instance.GlobalProgressionManager.IsResearched(Drops[i].ID))
            {
                return false;
            }
        }

        return true;
    }

    public List<float> GetChances(float relativeChance = 1f, bool overrideItemResearchChance = false, float itemResearchChanceMultiplier = 0f)
    {
        int progressIndex = GetProgressIndex();
        float collectionResearchChanceMultiplier = LootTableManager.Instance.CollectionResearchedChanceMultiplier;
        float researchChanceMultiplier = LootTableManager.Instance.ItemResearchedChanceMultiplier;
        if (overrideItemResearchChance)
        {
            researchChanceMultiplier = itemResearchChanceMultiplier;
        }

        bool isAllResearched = IsAllResearched();

        List<float> chances = new List<float>();
        int chanceCount = 0;
        float sum = 0f;
        for (int i = 0, iCount = Drops.Count; i < iCount; i++)
        {
            LootDropDefinition drop = Drops[i];
            float c = drop.RelativeChance;
            int index = drop.MinGalaxyIndex;

            c *= relativeChance;

            if (isAllResearched)
            {
                c *= collectionResearchChanceMultiplier;
            }

            // A MinGalaxyIndex below zero disables the gate. Example: at progress 3, a drop with
            // index 4 is zeroed, index 3 is left unchanged and index 2 is multiplied.
            if (c > 0f && index >= 0)
            {
                if (index > progressIndex)
                {
                    c = 0f;
                }
                else if (index < progressIndex)
                {
                    c *= GalaxyPassedChanceMultiplier;
                }
            }

            // Only drops with UseUnlockCheck are affected. The multiplier is the manager's unless
            // the table entry overrides it.
            if (c > 0f && drop.UseUnlockCheck)
            {
                if (AccountReferenceManager.Instance.GlobalProgressionManager.IsResearched(drop.ID))
                {
                    c *= researchChanceMultiplier;
                }
            }

            // Drops that every active player already has are taken out of the pool.
            if (c > 0f && CheckAllPlayersEquipped && LootPlayerEquipCheck && LootPlayerEquipCheck.IsEquippedOnAllPlayers(drop.ID))
            {
                c = 0f;
            }

            if (c > 0f)
            {
                chanceCount += 1;
            }
            
            chances.Add(c);
            sum += c;
        }

        // With no positive chance, the list is returned unnormalized, which avoids dividing by
        // zero.
        if (chanceCount == 0)
        {
            return chances;
        }

        int chancesCount = chances.Count;

        // Scales the list to sum to relativeChance: weights 1 and 3 with relativeChance 2 become
        // 0.5 and 1.5. Otherwise each value is divided by the count of positive entries, so 2, 2
        // and 0 become 1, 1 and 0.
        if (LootTableManager.Instance.UseRelativeChanceAsSum)
        {
            float invSum = relativeChance / sum;

            for (int i = 0; i < chancesCount; i++)
            {
                chances[i] *= invSum;
            }
        }
        else
        {
            float inv = 1f / chanceCount;

            for (int i = 0; i < chancesCount; i++)
            {
                chances[i] *= inv;
            }
        }


        if (UseLootManagerMemory)
        {
            // This counts drops not yet rolled in this galaxy. The sum collects the weight of the
            // drops that were rolled.
            int notRolledIDCount = 0;
            float rolledIDSumChanceOfCurrentLootClass = 0;
            List<bool> isIDRolled = new List<bool>();
            for (int i = 0; i < chancesCount; i++)
            {
                if (chances[i] > 0)
                {
                    bool isRolled = RuntimeLootManager.Instance.HasRolledIDInGalaxy(Drops[i].ID);
                    if (!isRolled)
                    {
                        notRolledIDCount++;
                    }
                    else
                    {
                        rolledIDSumChanceOfCurrentLootClass += chances[i];
                    }
                    isIDRolled.Add(isRolled);
                }
                else
                {
                    // Zero-chance entries count as rolled, so they stay at zero and add no bonus.
                    isIDRolled.Add(true);
                }
            }
            

            // Nothing changes when no entry is unrolled or when every entry is unrolled. Example:
            // 0.2, 0.3 and 0.5 with the first rolled become 0, 0.4 and 0.6.
            if (notRolledIDCount > 0 && notRolledIDCount != chancesCount)
            {
                // The divisor is the unrolled count, so the rolled weight is shared among the
                // unrolled entries.
                float bonusPerNotRolled = rolledIDSumChanceOfCurrentLootClass / notRolledIDCount;
                for (int i = 0; i < chancesCount; i++)
                {
                    if (isIDRolled[i])
                    {
                        chances[i] = 0;
                    }
                    else
                    {
                        chances[i] += bonusPerNotRolled;
                    }
                }
            }
        }
    
        return chances;
    }

    /// <summary>
    /// The index is into Drops, matching positions in the GetChances list.
    /// </summary>
    public string GetIDAtIndex(int index)
    {
        return Drops[index].ID;
    }
}
