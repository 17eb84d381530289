/*
 * Estimates the largest value a MinMaxCurve can produce. Curve modes are sampled at sampleCount +
 * 1 evenly spaced times from 0 to 1, so the default of 100 checks 101 points 0.01 apart. Constant
 * mode returns the constant, and every other mode returns constantMax.
 */
using UnityEngine;

public static class ParticleSystemSpecialUtilities
{
	public static float EstimateMaxValue(this ParticleSystem.MinMaxCurve curve, int sampleCount = 100)
	{
		if (curve.mode == ParticleSystemCurveMode.Curve || curve.mode == ParticleSystemCurveMode.TwoCurves)
		{
			float loc = 0f;
			// A sampleCount of zero gives an infinite step, so only time 0 is sampled.
			float step = 1f / sampleCount;
			float maxVal = float.MinValue;
			for (int i = 0; i <= sampleCount; ++i)
			{
				var result = curve.Evaluate(loc);
				if (result > maxVal)
				{
					maxVal = result;
				}

				loc += step;
			}

			return maxVal;
		}
		else if (curve.mode == ParticleSystemCurveMode.Constant)
		{
			return curve.constant;
		}
		else
		{
			return curve.constantMax;
		}
	}
}
