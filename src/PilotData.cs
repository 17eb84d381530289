/*
 * Pilot asset that holds display info and a list of stat bonuses for a player's stat entity.
 * ApplyToPlayer and RemoveFromPlayer walk the same list and add or remove addition and multiply
 * modifiers. Removal therefore expects the same bonuses to have been applied earlier.
 */
using UnityEngine;
using StatSystem;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Data/Avatar Data", fileName = "AvatarData")]
public class PilotData : ScriptableObject {
 	
	public string ID;

	public string Name;
	public string Description;
	public Sprite Portrait;
	public Sprite PlayerUIPortrait;
	public string Gender;

	/// <summary>
	/// Each entry names a stat type, a bonus type and an amount; entries whose stat type the entity
	/// lacks are skipped.
	/// </summary>
	public List<ItemStatBonusData> StatBonuses = new List<ItemStatBonusData>();

	public void ApplyToPlayer(PlayerInterface playerInterface)
	{
		DestroyableStatEntity StatEntity = playerInterface.DestroyableStatEntity;
		for (int i = 0; i < StatBonuses.Count; i++) {
			ItemStatBonusData BonusData = StatBonuses [i];

			if (StatEntity.HasStatType (BonusData.StatType)) {
				NonConsumableStat Stat = StatEntity.GetStatOfType (BonusData.StatType);

				// Any bonus type other than add or multiply throws, which stops the loop with the
				// earlier bonuses already applied.
				if (BonusData.BonusType == ItemStatBonusType.ModifierAddValue) {
					Stat.AddAdditionModifier (BonusData.Amount);
				} else if (BonusData.BonusType == ItemStatBonusType.ModifierMultiplyValue) {
					Stat.AddMultiplyModifier (BonusData.Amount);
				} else {
					throw new System.NotImplementedException ("Unsupported ItemStatBonusType");
				}

				// Consumable stats are recalculated and refilled to their new final value; for
				// example, a final value rising from 100 to 120 also sets the current value to
				// 120.
				if (Stat is StatSystem.ConsumableStat) {
					ConsumableStat ConsumableStat = Stat as ConsumableStat;
					ConsumableStat.ForceRecalculateFinalValue ();
					ConsumableStat.CurrentValue = ConsumableStat.FinalValue;
				}
			}
		}
	}

	/// <summary>
	/// Removal does not recalculate or refill consumable stats.
	/// </summary>
	public void RemoveFromPlayer(PlayerInterface playerInterface)
	{
		DestroyableStatEntity StatEntity = playerInterface.DestroyableStatEntity;
		for (int i = 0; i < StatBonuses.Count; i++) 
		{
			ItemStatBonusData BonusData = StatBonuses [i];

			if (StatEntity.HasStatType (BonusData.StatType)) 
			{
				NonConsumableStat Stat = StatEntity.GetStatOfType (BonusData.StatType);
				if (BonusData.BonusType == ItemStatBonusType.ModifierAddValue) 
				{
					Stat.RemoveAdditionModifier (BonusData.Amount);
				} 
				else if (BonusData.BonusType == ItemStatBonusType.ModifierMultiplyValue) 
				{
					Stat.RemoveMultiplyModifier (BonusData.Amount);
				} 
				else 
				{
					throw new System.NotImplementedException ("Unsupported ItemStatBonusType");
				}
			} 
			else 
			{
				// Unlike ApplyToPlayer, removal warns when the stat type is missing.
				Debug.LogWarning ("Trying to change stat type " + BonusData.StatType.ToString () + " on entity without that stat type");
			}
		}
	}
}
