/*
 * Serializable description of a buff: which stat and value it targets, how much and from what
 * source, how it applies and for how long. ConstructInfiniteTickdownBuff builds a tick-over-time
 * buff that changes a stat's current value by an absolute amount. Clone returns a new Buff with
 * every field copied; the effect prefab reference is shared, not duplicated.
 */
using System;
using Utilities;
using UnityEngine;

namespace StatSystem
{
	[Serializable]
	public class Buff
	{
		public string ID;
		public string DisplayText = String.Empty;
		public string DisplayDescription = String.Empty;

		[Header("Target")]
		public StatType StatType;
		public BuffStatTargetValueType TargetValue;

		[Header("Data")]
		public float Value;
		public BuffStatPercentageSourceValueType ValueSource;

		[Header("Application")]
		public BuffApplicationType ApplicationType;
		public float Duration;

		[Header("Optional Effect Prefabs")]
		public GameObject BuffExpireEffectPrefab;

		[Header("Only for ticking")]
		public bool AllowIdentical = true;		

		public void OnRemovedByTicking(StatEntity entity)
		{
			if (BuffExpireEffectPrefab != null)
			{
				Transform entityTransform = entity.transform;
				// The expire effect is spawned through the pool at the entity's position and
				// parented to the entity's transform, so it follows the entity.
				Pool.Instance.Spawn(BuffExpireEffectPrefab.transform, entityTransform.position, Quaternion.identity, entityTransform);					
			}
		}

		public static Buff ConstructInfiniteTickdownBuff(StatType statType, float amountPerSecond = -1)
		{
			// Value carries amountPerSecond as an absolute amount on CurrentValue; with the -1
			// default this counts the stat down. Duration is -1 rather than a time span.
			Buff newInvulnerableBuff = new Buff
			{
				ApplicationType = BuffApplicationType.TickOverTime,
				Duration = -1,
				TargetValue = BuffStatTargetValueType.CurrentValue,
				ValueSource = BuffStatPercentageSourceValueType.AbsoluteAmount,
				Value = amountPerSecond,
				StatType = statType
			};

			return newInvulnerableBuff;
		}


		public Buff Clone()
		{
			var keyb = new Buff
			{
				ID = ID,
				DisplayText = DisplayText,
				DisplayDescription = DisplayDescription,
				StatType = StatType,
				TargetValue = TargetValue,
				Value = Value,
				ValueSource = ValueSource,
				ApplicationType = ApplicationType,
				Duration = Duration,
				BuffExpireEffectPrefab = BuffExpireEffectPrefab,
				AllowIdentical = AllowIdentical
			};

			return keyb;
		}
	}
}
