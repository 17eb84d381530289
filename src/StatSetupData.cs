/*
 * Writes one configured stat onto a StatEntity. When the entity lacks the stat, it creates it
 * first and registers it in the consumable or non-consumable list and in the entity's index by
 * stat type.
 */
using StatSystem;
using System;
using UnityEngine;

/// <summary>
/// Allows setting up an entity's stats without code.
/// </summary>
[Serializable]
public class StatSetupData
{
    public StatType StatType;
    public float BaseValue;
    public float CurrentValue;
    public float MinValue;
    public float MaxValue = 100;

    public bool Apply(StatEntity entity)
    {
        var stat = entity.GetStatOfType(StatType);

        if(stat == null)
        {
            if(StatTypeConsumabilityMap.Instance.IsConsumable(StatType))
            {
                stat = new ConsumableStat()
                {
                    StatType = StatType,
                };
                entity.ConsumableStats.Add((ConsumableStat)stat);

                entity.StatMappedList[(int)stat.StatType] = stat;
            }
            else
            {
                stat = new NonConsumableStat()
                {
                    StatType = StatType,
                };
                entity.NonConsumableStats.Add(stat);

                entity.StatMappedList[(int)stat.StatType] = stat;
            }
        }

        // The bounds are set before BaseValue because the BaseValue setter clamps to MinValue and
        // MaxValue. For example, with MaxValue 200 and BaseValue 150, setting the base first on a
        // new stat would clamp it to the default maximum of 100.
        stat.MinValue = MinValue;
        stat.MaxValue = MaxValue;
        stat.BaseValue = BaseValue;

        if(stat is ConsumableStat cons)
        {
            cons.ForceRecalculateFinalValue();

            // global:: names the StatType enum, since inside this class StatType refers to the
            // field. These two stat types start from ShipDataManager's values instead of
            // CurrentValue.
            if (stat.StatType == global::StatType.InvulnerableTime)
            {
                cons.CurrentValue = ShipDataManager.Instance.InitialInvulnerableTime;
            }
            else if (stat.StatType == global::StatType.BoostCooldownTime)
            {
                cons.CurrentValue = ShipDataManager.Instance.InitialBoostCooldownTime;
            }
            else
            {
                cons.CurrentValue = CurrentValue;
            }
        }

        return true;
    }
}
