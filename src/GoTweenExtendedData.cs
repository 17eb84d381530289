/*
 * Serializable settings shared by the tween data types: delay, duration, time source and ease
 * type. Initialize resolves EaseFunction, resolving again only when EaseType has changed. It must
 * run before a subclass evaluates EaseFunction.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class GoTweenExtendedData
{
	[Header( "Common Properties" )]
	public float Delay;
	public float Duration = 1.0f;
    public bool UseUnscaledTime = false;

	//easetype
	public GoEaseType EaseType;
	protected Func<float,float,float,float,float> EaseFunction;
	GoEaseType _cachedEaseType;
	
	public GoTweenExtendedData()
	{
		Delay = 0.0f;
		Duration = 1.0f;
	}

	public virtual void Initialize()
	{
		// The cached delegate is reused while EaseType stays the same, so inspector edits take
		// effect on the next Initialize call.
		if( EaseFunction == null || _cachedEaseType != EaseType )
		{
			_cachedEaseType = EaseType;
			EaseFunction = EasingUtility.easeFunctionForType( EaseType );
		}
	}

    public float GetDeltaTime()
    {
        return UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
    }
}
