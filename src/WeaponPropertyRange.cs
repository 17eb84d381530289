// WeaponPropertyRange.cs

using System;
using DallaTec;
using UnityEngine;

[Serializable]
public struct WeaponPropertyRange
{
	public enum SampleType
	{
		Constant = 0,
		Range = 1,
		Curve = 2,
	}

	public SampleType Sample;
	public float Value;

	[ConditionalHide("Sample", true, 1,2)] public float MaxValue;
	[ConditionalHide("Sample", true, 2)] public AnimationCurve Curve;
	
	/// <summary>
	/// Non-constant samples are taken at a uniform random time between 0 and 1.
	/// </summary>
	public float SampleRandom()
	{
		if(Sample == SampleType.Constant)
		{
			return Value;
		}

		return Evaluate(UnityEngine.Random.value);
	}

	public FloatRange EvaluateFloatRange(float time)
	{
		if(Sample == SampleType.Constant)
		{
			return new FloatRange(Value, Value);
		}
		else if(Sample == SampleType.Range)
		{
			// The upper end interpolates from Value toward MaxValue: Value 2, MaxValue 6,
			// time 0.5 gives (2, 4).
			return new FloatRange(Value, Value + (MaxValue-Value)*time);
		}

		// Here the curve scales both ends: a curve value of 0.5 with Value 2 and MaxValue 6 gives
		// (1, 3).
		var result = Curve.Evaluate(time);
		return new FloatRange(result * Value, result * MaxValue);
	}

	public float Evaluate(float time)
	{
		if(Sample == SampleType.Constant)
		{
			return Value;
		}
		else if(Sample == SampleType.Range)
		{
			return Value + (MaxValue - Value) * time;
		}

		// Here the curve interpolates instead: Value 2, MaxValue 6 and a curve value of 0.25 give
		// 3.
		return (MaxValue - Value) * Curve.Evaluate(time) + Value;
	}
}
