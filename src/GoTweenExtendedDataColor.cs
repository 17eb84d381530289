using System;
using UnityEngine;

[Serializable]
public class GoTweenExtendedDataColor : GoTweenExtendedData
{
	[Header( "Color Properties" )]
	public Color From = Color.white;
    public Color To = Color.white;
    public bool UseCustom = true;
    public bool UseGradient = false;
    public Gradient Gradient;
    public bool IsTo = true;
    public bool IsSharedMaterial = true;
	
	[Header( "Cached - Do Not Edit!" )]
	public Color CachedFrom;
	public Color CachedTo;


    public Color GetValue(float current, float total)
    {
        if (UseCustom && UseGradient)
        {
            return Gradient.Evaluate(EaseFunction(current, 0f, 1f, total));
        }
        else
        {
            return Color.Lerp(CachedFrom, CachedTo, EaseFunction(current, 0f, 1f, total));
        }
    }
}
