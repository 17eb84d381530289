/*
 * Maps each GoEaseType value to an ease function from the Go easing classes, returned as a
 * delegate of four floats to one. GoTweenExtendedData.Initialize calls it once per ease type and
 * caches the delegate. The data subclasses call that delegate as (elapsed, 0, 1, duration) to get
 * the eased fraction they feed into a lerp.
 */
using System;

public static class EasingUtility
{
	public static Func<float, float, float, float, float> easeFunctionForType( GoEaseType easeType )
	{
		// Any value without its own case falls to the default branch and gets linear easing, so
		// this never returns null.
		switch( easeType )
		{
			case GoEaseType.Linear:
				return GoEaseLinear.EaseNone;

			case GoEaseType.BackIn:
				return GoEaseBack.EaseIn;
			case GoEaseType.BackOut:
				return GoEaseBack.EaseOut;
			case GoEaseType.BackInOut:
				return GoEaseBack.EaseInOut;

			case GoEaseType.BounceIn:
				return GoEaseBounce.EaseIn;
			case GoEaseType.BounceOut:
				return GoEaseBounce.EaseOut;
			case GoEaseType.BounceInOut:
				return GoEaseBounce.EaseInOut;

			case GoEaseType.CircIn:
				return GoEaseCircular.EaseIn;
			case GoEaseType.CircOut:
				return GoEaseCircular.EaseOut;
			case GoEaseType.CircInOut:
				return GoEaseCircular.EaseInOut;

			case GoEaseType.CubicIn:
				return GoEaseCubic.EaseIn;
			case GoEaseType.CubicOut:
				return GoEaseCubic.EaseOut;
			case GoEaseType.CubicInOut:
				return GoEaseCubic.EaseInOut;

			case GoEaseType.ElasticIn:
				return GoEaseElastic.EaseIn;
			case GoEaseType.ElasticOut:
				return GoEaseElastic.EaseOut;
			case GoEaseType.ElasticInOut:
				return GoEaseElastic.EaseInOut;
			// Punch has no In, Out or InOut forms and is served by the elastic class.
			case GoEaseType.Punch:
				return GoEaseElastic.Punch;

			case GoEaseType.ExpoIn:
				return GoEaseExponential.EaseIn;
			case GoEaseType.ExpoOut:
				return GoEaseExponential.EaseOut;
			case GoEaseType.ExpoInOut:
				return GoEaseExponential.EaseInOut;

			case GoEaseType.QuadIn:
				return GoEaseQuadratic.EaseIn;
			case GoEaseType.QuadOut:
				return GoEaseQuadratic.EaseOut;
			case GoEaseType.QuadInOut:
				return GoEaseQuadratic.EaseInOut;

			case GoEaseType.QuartIn:
				return GoEaseQuartic.EaseIn;
			case GoEaseType.QuartOut:
				return GoEaseQuartic.EaseOut;
			case GoEaseType.QuartInOut:
				return GoEaseQuartic.EaseInOut;

			case GoEaseType.QuintIn:
				return GoEaseQuintic.EaseIn;
			case GoEaseType.QuintOut:
				return GoEaseQuintic.EaseOut;
			case GoEaseType.QuintInOut:
				return GoEaseQuintic.EaseInOut;

			case GoEaseType.SineIn:
				return GoEaseSinusoidal.EaseIn;
			case GoEaseType.SineOut:
				return GoEaseSinusoidal.EaseOut;
			case GoEaseType.SineInOut:
				return GoEaseSinusoidal.EaseInOut;

			default:
				return GoEaseLinear.EaseNone;
		}
	}
}
