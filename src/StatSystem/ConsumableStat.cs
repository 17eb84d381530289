/*
 * A stat with a spendable current value kept between MinValue and the final value. The setter
 * clamps and raises OnCurrentValueChanged only on a real change and while events are allowed. When
 * the final value changes, the current value either grows by the gain, if the stat type's map
 * entry asks for that, or is cut to the new maximum.
 */
using System;
using UnityEngine;

namespace StatSystem
{
	[Serializable]
	public class ConsumableStat : NonConsumableStat
	{
		public SafeEvent<ConsumableStat, float, float> OnCurrentValueChanged = new SafeEvent<ConsumableStat, float, float>();

		[SerializeField]
		private float _currentValue;


		public ConsumableStat()
		{
		}


		public float CurrentValue
		{
			get { return _currentValue; }
			set
			{
				// Example: MinValue 0, FinalValue 100: setting 130 stores 100, setting -5 stores
				// 0.
				float clampValue = Mathf.Clamp(value, MinValue, FinalValue);
				if (clampValue != _currentValue)
				{
					float oldValue = _currentValue;
					_currentValue = clampValue;

					if (AllowEvents)
					{
						OnCurrentValueChanged.Invoke(this, oldValue, _currentValue);
					}
				}
			}
		}


		public void SetToMaximum()
		{
			CurrentValue = FinalValue;
		}

		protected override void UpdateFinalValue(NonConsumableStat stat, float oldValue)
		{
			ForceRecalculateFinalValue();

			// Example: FinalValue rising from 100 to 120 with the flag set moves CurrentValue from
			// 80 to 100; falling from 120 to 90 caps a CurrentValue of 100 at 90.
			if (FinalValue > oldValue)
			{
				if (StatTypeConsumabilityMap.Instance.Stats[(int)stat.StatType].ChangeCurrentValueIfFinalGreater)
				{
					CurrentValue += FinalValue - oldValue;
				}
			}
			else if (CurrentValue > FinalValue)
			{
				CurrentValue = FinalValue;
			}
			

			OnFinalValueChanged.Invoke(stat, oldValue, FinalValue);
		}

		public override bool IsAtMaxValue()
		{
			return Mathf.Approximately(CurrentValue, FinalValue);
		}
	}
}
