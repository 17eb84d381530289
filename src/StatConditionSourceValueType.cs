/*
 * Which stat value a condition reads: current at 0, final at 1.
 */
using UnityEngine;

public enum StatConditionSourceValueType
{
	CurrentValue = 0,
	FinalValue = 1,
}
