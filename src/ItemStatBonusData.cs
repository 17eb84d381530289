/*
 * Serializable data for item stat bonuses, with helpers for display text and for whether a bonus
 * helps. Additive amounts are shown as raw numbers and multiplier amounts as a percentage offset
 * from 1.
 */
using System;
using UnityEngine;

[Serializable]
	public class ItemStatBonusData
	{
		public StatType StatType;
		public ItemStatBonusType BonusType;
		public float Amount = 1f;

		public override string ToString()
		{
			if (BonusType == ItemStatBonusType.ModifierAddValue)
			{
				string signStr = string.Empty;
				if (Amount > 0)
				{
					signStr = "+";
				}

				return signStr + Amount + " " + StatTypeConsumabilityMap.Instance.GetDataForType(StatType).DisplayName;
			}

			// Multipliers are shown relative to 1: Amount 1.25 gives "+25%", 0.8 gives "-20%", and
			// 1 gives "0%".
			float amount = Amount - 1;
			string sign = string.Empty;
			if (amount > 0)
			{
				sign = "+";
			}

			string amountString = Mathf.RoundToInt(amount * 100).ToString();
			return sign + amountString + "% " + StatTypeConsumabilityMap.Instance.GetDataForType(StatType).DisplayName;
		}

		public bool IsPositiveChange
		{
			get
			{
				bool isPositiveToHaveMore = StatTypeConsumabilityMap.Instance.GetDataForType(StatType).IsPositiveToHaveMore;
				bool isAmontPositive = false;
				if (BonusType == ItemStatBonusType.ModifierAddValue)
				{
					isAmontPositive = Amount > 0;
				}
				else
				{
					isAmontPositive = Amount > 1;
				}
				// Positive when the direction matches the stat: for a stat where less is better,
				// an additive -5 or a multiplier of 0.9 counts as positive. An additive 0 or a
				// multiplier of exactly 1 counts as a non-positive amount.
				return isPositiveToHaveMore && isAmontPositive || !isPositiveToHaveMore && !isAmontPositive;
			}
		}
	}

	[Serializable]
	public class ItemStatSingleBonusData
	{
		public StatType StatType;
		public ItemStatSingleBonusType BonusType;
		public float Amount = 1f;
	}
