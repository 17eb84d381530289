using System;
using UnityEngine;

[Serializable]
public class GoTweenExtendedDataPosition : GoTweenExtendedData
{
	[Header( "Position Properties - apply UI scale to get world space" )]
    public Vector2 FromOffset = new Vector2(0f, 100f);
    public Vector2 From = Vector3.zero;
    public Vector2 To = Vector3.up;
    public bool IsTo = true;
    public bool IsLocal = true;
    public bool IsRelative;
    public TweenTimingType TimingType = TweenTimingType.EndOfFrame;
    public bool UseCustomCurve;
    public AnimationCurve Curve;
    
	[Header( "Count / Looping (-1 for infinite)" )]
	public int Iterations = 1;
    public IterationMode IterationMode;
	
	[Header( "Cached - Do Not Edit!" )]
	public Vector2 CachedFrom;
	public Vector2 CachedTo;
	
	public Vector2 GetValue( float current, float total )
	{
        if (UseCustomCurve)
        {
            float evalValue = Curve.Evaluate(current / total);
            return CachedFrom + (CachedTo - CachedFrom) * evalValue;
        }
        else
        {
            return Vector2.Lerp(CachedFrom, CachedTo, EaseFunction(current, 0f, 1f, total));
        }
    }
}
