/*
 * A loot table for one LootType that rolls a single ID from its weighted loot classes. RollID
 * either picks a class by RelativeProbability and then a drop within it, or rolls once across all
 * classes' chance lists joined together. In the second case it maps the flat index back to its
 * class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

[CreateAssetMenu(fileName = "Loot Table", menuName = "Data/Loot/Loot Table")]
public class LootTable : ScriptableObject
{
    public LootType Type;

    public List<LootTableEntry> LootClasses = new List<LootTableEntry>();

    public string RollID(bool prerollCollection)
    {
        int lootCollectionIndex = -1;
        if (prerollCollection)
        {
            List<float> relativeChances = new List<float>();
            for (int i = 0; i < LootClasses.Count; i++)
            {
                relativeChances.Add(LootClasses[i].RelativeProbability);
            }

            // Rolls an entry index from the entries' RelativeProbability weights.
            lootCollectionIndex = relativeChances.GetRelativeChanceRollIndex();
        }

        List<float> tempChances;
        List<int> chancesSizes = new List<int>();
        if (prerollCollection)
        {
            tempChances = LootClasses[lootCollectionIndex].GetChances();
        }
        else
        {
            tempChances = new List<float>();

            for (int i = 0; i < LootClasses.Count; i++)
            {
                tempChances.AddRange(LootClasses[i].GetChances());
                // Each size matches the length of that entry's GetChances list, which has one
                // value per drop, so the flat index can be split back.
                chancesSizes.Add(LootClasses[i].LootClass.Drops.Count);
            }
        }


        int lootIndex = tempChances.GetRelativeChanceRollIndex();
        int rlootIndex = 0;
        if (prerollCollection)
        {
            rlootIndex = lootIndex;
        }
        else
        {
            // GetCollectionIndex turns the flat index into an entry index and, through rlootIndex,
            // a position within that entry's drops, using the recorded sizes.
            lootCollectionIndex = chancesSizes.GetCollectionIndex(lootIndex, out rlootIndex);
        }

        string lastId = LootClasses[lootCollectionIndex].LootClass.GetIDAtIndex(rlootIndex);

        return lastId;
    }

    [Serializable]
    public class LootTableEntry
    {
        public LootClass LootClass;

        [Header("New")]
        public bool OverrideItemResearchChance;
        public float ItemResearchChanceMultiplier;

        public float RelativeProbability = 1f;

        /// <summary>
        /// Passes this entry's weight and research override into LootClass.GetChances.
        /// </summary>
        public List<float> GetChances()
        {
            return LootClass.GetChances(RelativeProbability, OverrideItemResearchChance,
                ItemResearchChanceMultiplier);
        }
    }
}
