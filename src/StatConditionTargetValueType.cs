/*
 * How a condition target is given: absolute at 0, percentage of final at 1.
 */
using UnityEngine;

public enum StatConditionTargetValueType
{
	AbsoluteAmount = 0,
	PercentageOfFinalValue = 1,
}
