using System;
using UnityEngine;

/// <summary>
/// A range of floats from Min to Max. Sample(t) is the value a share t of the way from Min to Max.
/// </summary>
[Serializable]
public struct FloatRange
{
	public float Min;
	public float Max;

	public FloatRange(float min, float max)
	{
		Min = min;
		Max = max;
	}

	public float Sample(float t)
	{
		return Mathf.LerpUnclamped(Min, Max, t);
	}
}
