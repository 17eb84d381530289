using System;
using UnityEngine;

[Serializable]
public class GoTweenExtendedDataFloatProperty : GoTweenExtendedData
{
	[Header( "Float Properties" )]
	public float From;
    public float To = 1.0f;
    public bool IsTo = true;
    public bool IsRelative;
    public string PropertyName = string.Empty;
	
	[Header( "Cached - Do Not Edit!" )]
	public float CachedFrom;
	public float CachedTo;
	
	public float GetValue( float current, float total )
	{
        return Mathf.Lerp(CachedFrom, CachedTo, EaseFunction(current, 0f, 1f, total));
    }
}
