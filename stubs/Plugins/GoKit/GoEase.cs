// Stand-in for GoKit's easing: the GoEaseType enum and the GoEase* classes with Penner's easing equations (t elapsed, b begin, c change, d duration).
using System;

public enum GoEaseType
{
	Linear,
	SineIn, SineOut, SineInOut,
	QuadIn, QuadOut, QuadInOut,
	CubicIn, CubicOut, CubicInOut,
	QuartIn, QuartOut, QuartInOut,
	QuintIn, QuintOut, QuintInOut,
	ExpoIn, ExpoOut, ExpoInOut,
	CircIn, CircOut, CircInOut,
	ElasticIn, ElasticOut, ElasticInOut,
	Punch,
	BackIn, BackOut, BackInOut,
	BounceIn, BounceOut, BounceInOut
}

public static class GoEaseLinear
{
	public static float EaseNone(float t, float b, float c, float d) { return c * t / d + b; }
}

public static class GoEaseSinusoidal
{
	public static float EaseIn(float t, float b, float c, float d) { return -c * MathF.Cos(t / d * (MathF.PI / 2f)) + c + b; }
	public static float EaseOut(float t, float b, float c, float d) { return c * MathF.Sin(t / d * (MathF.PI / 2f)) + b; }
	public static float EaseInOut(float t, float b, float c, float d) { return -c / 2f * (MathF.Cos(MathF.PI * t / d) - 1f) + b; }
}

public static class GoEaseQuadratic
{
	public static float EaseIn(float t, float b, float c, float d) { t /= d; return c * t * t + b; }
	public static float EaseOut(float t, float b, float c, float d) { t /= d; return -c * t * (t - 2f) + b; }
	public static float EaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t + b;
		t -= 1f;
		return -c / 2f * (t * (t - 2f) - 1f) + b;
	}
}

public static class GoEaseCubic
{
	public static float EaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * t + b; }
	public static float EaseOut(float t, float b, float c, float d) { t = t / d - 1f; return c * (t * t * t + 1f) + b; }
	public static float EaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t * t + b;
		t -= 2f;
		return c / 2f * (t * t * t + 2f) + b;
	}
}

public static class GoEaseQuartic
{
	public static float EaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t + b; }
	public static float EaseOut(float t, float b, float c, float d) { t = t / d - 1f; return -c * (t * t * t * t - 1f) + b; }
	public static float EaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t * t * t + b;
		t -= 2f;
		return -c / 2f * (t * t * t * t - 2f) + b;
	}
}

public static class GoEaseQuintic
{
	public static float EaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * t * t * t + b; }
	public static float EaseOut(float t, float b, float c, float d) { t = t / d - 1f; return c * (t * t * t * t * t + 1f) + b; }
	public static float EaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return c / 2f * t * t * t * t * t + b;
		t -= 2f;
		return c / 2f * (t * t * t * t * t + 2f) + b;
	}
}

public static class GoEaseExponential
{
	public static float EaseIn(float t, float b, float c, float d) { return t == 0f ? b : c * MathF.Pow(2f, 10f * (t / d - 1f)) + b; }
	public static float EaseOut(float t, float b, float c, float d) { return t == d ? b + c : c * (-MathF.Pow(2f, -10f * t / d) + 1f) + b; }
	public static float EaseInOut(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		if (t == d) return b + c;
		t /= d / 2f;
		if (t < 1f) return c / 2f * MathF.Pow(2f, 10f * (t - 1f)) + b;
		t -= 1f;
		return c / 2f * (-MathF.Pow(2f, -10f * t) + 2f) + b;
	}
}

public static class GoEaseCircular
{
	public static float EaseIn(float t, float b, float c, float d) { t /= d; return -c * (MathF.Sqrt(1f - t * t) - 1f) + b; }
	public static float EaseOut(float t, float b, float c, float d) { t = t / d - 1f; return c * MathF.Sqrt(1f - t * t) + b; }
	public static float EaseInOut(float t, float b, float c, float d)
	{
		t /= d / 2f;
		if (t < 1f) return -c / 2f * (MathF.Sqrt(1f - t * t) - 1f) + b;
		t -= 2f;
		return c / 2f * (MathF.Sqrt(1f - t * t) + 1f) + b;
	}
}

public static class GoEaseElastic
{
	private const float TwoPi = MathF.PI * 2f;

	public static float EaseIn(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		t /= d;
		if (t == 1f) return b + c;
		float p = d * 0.3f, s = p / 4f;
		t -= 1f;
		return -(c * MathF.Pow(2f, 10f * t) * MathF.Sin((t * d - s) * TwoPi / p)) + b;
	}

	public static float EaseOut(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		t /= d;
		if (t == 1f) return b + c;
		float p = d * 0.3f, s = p / 4f;
		return c * MathF.Pow(2f, -10f * t) * MathF.Sin((t * d - s) * TwoPi / p) + c + b;
	}

	public static float EaseInOut(float t, float b, float c, float d)
	{
		if (t == 0f) return b;
		t /= d / 2f;
		if (t == 2f) return b + c;
		float p = d * (0.3f * 1.5f), s = p / 4f;
		t -= 1f;
		if (t < 0f) return -0.5f * (c * MathF.Pow(2f, 10f * t) * MathF.Sin((t * d - s) * TwoPi / p)) + b;
		return c * MathF.Pow(2f, -10f * t) * MathF.Sin((t * d - s) * TwoPi / p) * 0.5f + c + b;
	}

	/// <summary>A punch: a decaying oscillation that swings out from b by up to c and settles back on b at the end.</summary>
	public static float Punch(float t, float b, float c, float d)
	{
		if (t <= 0f || d <= 0f) return b;
		t /= d;
		if (t >= 1f) return b;
		const float p = 0.3f;
		return c * MathF.Pow(2f, -10f * t) * MathF.Sin(t * TwoPi / p) + b;
	}
}

public static class GoEaseBack
{
	private const float S = 1.70158f;

	public static float EaseIn(float t, float b, float c, float d) { t /= d; return c * t * t * ((S + 1f) * t - S) + b; }
	public static float EaseOut(float t, float b, float c, float d) { t = t / d - 1f; return c * (t * t * ((S + 1f) * t + S) + 1f) + b; }
	public static float EaseInOut(float t, float b, float c, float d)
	{
		float s = S * 1.525f;
		t /= d / 2f;
		if (t < 1f) return c / 2f * (t * t * ((s + 1f) * t - s)) + b;
		t -= 2f;
		return c / 2f * (t * t * ((s + 1f) * t + s) + 2f) + b;
	}
}

public static class GoEaseBounce
{
	public static float EaseOut(float t, float b, float c, float d)
	{
		t /= d;
		if (t < 1f / 2.75f) return c * (7.5625f * t * t) + b;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return c * (7.5625f * t * t + 0.75f) + b; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return c * (7.5625f * t * t + 0.9375f) + b; }
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}

	public static float EaseIn(float t, float b, float c, float d) { return c - EaseOut(d - t, 0f, c, d) + b; }

	public static float EaseInOut(float t, float b, float c, float d)
	{
		if (t < d / 2f) return EaseIn(t * 2f, 0f, c, d) * 0.5f + b;
		return EaseOut(t * 2f - d, 0f, c, d) * 0.5f + c * 0.5f + b;
	}
}
