/*
 * How a single item bonus is sized: absolute, or percentage of current or final value.
 */
using UnityEngine;
using StatSystem;

public enum ItemStatSingleBonusType
{
	Absolute = 0,
	PercentageOfCurrentValue = 1,
	PercentageOfFinalValue = 2,
}
