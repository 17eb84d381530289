using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Angle, range and random helpers for 2D vectors. Angles are in degrees, counter-clockwise from
/// the positive x axis. A Vector2 used as a range holds its minimum in x and its maximum in y.
/// </summary>
public static class Vector2Extension
{
	public static float ToAngleDegrees(this Vector2 vector)
	{
		return Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
	}

	public static float ToAngleDegrees(this Vector3 vector)
	{
		return Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The vector with x and y taken from the source and its own z kept.
	/// </summary>
	public static Vector3 CloneXY(this Vector3 vector, Vector3 source)
	{
		return new Vector3(source.x, source.y, vector.z);
	}

	public static Vector2 AngleDegreesToNormalizedVector2(this float angle)
	{
		float radians = angle * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
	}

	public static Vector3 AngleDegreesToNormalizedVector3(this float angle)
	{
		return AngleDegreesToNormalizedVector2(angle);
	}

	/// <summary>
	/// A uniformly random point inside a circle of the given radius, in the XY plane.
	/// </summary>
	public static Vector3 InsideUnitCircle2D(this float radius)
	{
		return UnityEngine.Random.insideUnitCircle * radius;
	}

	public static float Middle(this Vector2 range)
	{
		return (range.x + range.y) * 0.5f;
	}

	public static float Random(this Vector2 range)
	{
		return UnityEngine.Random.Range(range.x, range.y);
	}

	public static int Random(this Vector2Int range)
	{
		return UnityEngine.Random.Range(range.x, range.y + 1);
	}

	/// <summary>
	/// A random amount from the range, negated half of the time.
	/// </summary>
	public static float RandomSignedAmount(this Vector2 range)
	{
		return range.Random() * (UnityEngine.Random.value < 0.5f ? -1f : 1f);
	}

	/// <summary>
	/// A normally distributed value centred in the range, whose ends lie three standard deviations
	/// away; samples past the ends are clamped, so the six sigmas span the whole range.
	/// </summary>
	public static float NextGaussianLimited6Sigma(this Vector2 range)
	{
		float u1 = 1f - UnityEngine.Random.value;
		float u2 = UnityEngine.Random.value;
		float standardNormal = Mathf.Sqrt(-2f * Mathf.Log(u1)) * Mathf.Sin(2f * Mathf.PI * u2);
		float clamped = Mathf.Clamp(standardNormal, -3f, 3f);
		return range.Middle() + clamped / 3f * (range.y - range.x) * 0.5f;
	}

	/// <summary>
	/// The same distribution over -amount to amount.
	/// </summary>
	public static float NextGaussianLimited6Sigma(this float amount)
	{
		return NextGaussianLimited6Sigma(new Vector2(-amount, amount));
	}

	/// <summary>
	/// Count angles evenly spaced around the circle, starting at a random angle, each moved by up
	/// to the given share of the spacing either way.
	/// </summary>
	public static List<float> GetRadialAnglesUniform(int count, float randomShare)
	{
		List<float> angles = new List<float>(count);
		if (count <= 0)
		{
			return angles;
		}
		float step = 360f / count;
		float start = UnityEngine.Random.Range(0f, 360f);
		for (int i = 0; i < count; i++)
		{
			angles.Add(start + i * step + UnityEngine.Random.Range(-randomShare, randomShare) * step);
		}
		return angles;
	}
}
