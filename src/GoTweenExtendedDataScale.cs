using System;
using UnityEngine;

[Serializable]
public class GoTweenExtendedDataScale : GoTweenExtendedData
{
	[Header( "Local! Scale Properties" )]
	public Vector3 From = Vector3.one;
    public Vector3 To = Vector3.one;
    public bool IsTo = true;
    public bool IsRelative;
    public bool UseCustomCurve;
    public AnimationCurve Curve;

	[Header( "Cached - Do Not Edit!" )]
	public Vector3 CachedFrom;
	public Vector3 CachedTo;
	
	public Vector3 GetValue( float current, float total )
	{
        if (UseCustomCurve)
        {
            float evalValue = Curve.Evaluate(current / total);
            return CachedFrom + (CachedTo - CachedFrom) * evalValue;
        }
        else
        {
            return Vector3.Lerp(CachedFrom, CachedTo, EaseFunction(current, 0f, 1f, total));
        }
    }
}
