/*
 * Pushes an item's stat bonuses onto a StatEntity and takes them off again. ApplyToEntity adds an
 * addition or multiply modifier to each matching stat for every entry in the bonus list. Only when
 * isEquippedFirstTime is true does it also raise consumable current values once. UnapplyFromEntity
 * removes the same modifiers by the same amounts, so the two calls must be paired and the list
 * must not change in between; the one-time bonuses are never reversed. Stats the entity lacks are
 * skipped with a warning, and Data must be assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using StatSystem;

public class EquippableItem : MonoBehaviour
{
	[Header("Equippable Item Properties")]
	public ItemData Data;

	public string ID
	{
		get { return Data.ID; }
	}

	public EquippableItemType ItemType
	{
		get { return Data.ItemType; }
	}

	public List<ItemStatBonusData> StatBonusDataList
	{
		get { return Data.StatBonusDataList; }
	}

	public virtual void ApplyToEntity(StatEntity entity, bool isEquippedFirstTime)
	{
		// Stat bonuses that always apply, not only the first time
		for (int i = 0; i < StatBonusDataList.Count; i++)
		{
			ItemStatBonusData statBonusData = StatBonusDataList[i];

			if (entity.HasStatType(statBonusData.StatType))
			{
				NonConsumableStat stat = entity.GetStatOfType(statBonusData.StatType);

				switch (statBonusData.BonusType)
				{
					case ItemStatBonusType.ModifierAddValue:
						stat.AddAdditionModifier(statBonusData.Amount);
						break;
					case ItemStatBonusType.ModifierMultiplyValue:
						stat.AddMultiplyModifier(statBonusData.Amount);
						break;
					default:
						// An unknown bonus type throws partway through the loop, so entries
						// already processed keep their modifiers.
						throw new NotImplementedException("Unsupported ItemStatBonusType");
				}
			}
			else
			{
				Debug.LogWarning("Trying to change stat type " + statBonusData.StatType + " on entity without that stat type");
			}
		}

		// Stat that is applied only once
		if (isEquippedFirstTime)
		{
			List<ItemStatSingleBonusData> statSingleBonusDataList = Data.StatSingleBonusDataList;
			for (int i = 0; i < statSingleBonusDataList.Count; i++)
			{
				ItemStatSingleBonusData statBonusData = statSingleBonusDataList[i];

				if (entity.HasStatType(statBonusData.StatType))
				{
					// A stat type used in a single bonus must be backed by a ConsumableStat, since
					// CurrentValue is written below.
					ConsumableStat stat = entity.GetStatOfType(statBonusData.StatType) as ConsumableStat;

					switch (statBonusData.BonusType)
					{
						case ItemStatSingleBonusType.Absolute:
							stat.CurrentValue += statBonusData.Amount;
							break;


						case ItemStatSingleBonusType.PercentageOfCurrentValue:
							// Example: Amount 0.2 with CurrentValue 50 adds 10, giving 60; the
							// CurrentValue setter still clamps to the stat's final value.
							stat.CurrentValue += statBonusData.Amount * stat.CurrentValue;
							break;
					

						case ItemStatSingleBonusType.PercentageOfFinalValue:
							// Example: Amount 0.25 with FinalValue 200 adds 50 whatever the
							// current value is.
							stat.CurrentValue += statBonusData.Amount * stat.FinalValue;
							break;

						default:
							throw new NotImplementedException("Unsupported ItemStatBonusType");
					}
				}
				else
				{
					Debug.LogWarning("Trying to change stat type " + statBonusData.StatType + " on entity without that stat type");
				}
			}

		}
	}

	public virtual void UnapplyFromEntity(StatEntity entity)
	{
		// Stat bonuses that always apply, not only the first time
		for (int i = 0; i < StatBonusDataList.Count; i++)
		{
			ItemStatBonusData statBonusData = StatBonusDataList[i];

			if (entity.HasStatType(statBonusData.StatType))
			{
				NonConsumableStat stat = entity.GetStatOfType(statBonusData.StatType);

				switch (statBonusData.BonusType)
				{
					case ItemStatBonusType.ModifierAddValue:
						// Removal is keyed by the same Amount that ApplyToEntity added.
						stat.RemoveAdditionModifier(statBonusData.Amount);
						break;
					case ItemStatBonusType.ModifierMultiplyValue:
						stat.RemoveMultiplyModifier(statBonusData.Amount);
						break;
					default:
						throw new NotImplementedException("Unsupported ItemStatBonusType");
				}
			}
			else
			{
				Debug.LogWarning("Trying to change stat type " + statBonusData.StatType + " on entity without that stat type");
			}
		}
	}
}
