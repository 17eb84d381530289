/*
 * Base for tween components. Subclasses supply start, stop and reset, and enabling starts the
 * tween when IsPlayingOnEnable is set. OnDestroy sets a flag that makes OnDisable skip ResetTween.
 */
using System;
using UnityEngine;

public abstract class GoTweenBaseBehaviour : MonoBehaviour
{
	public bool IsPlayingOnEnable = true;
	public bool IsResettingOnDisable = true;
	
	private bool _isBeingDestroyed;
	
	
	public abstract void StartTween( Action<GoTweenBaseBehaviour> onCompleted = null );
	public abstract void StopTween();
	public abstract void ResetTween();
	

	protected virtual void OnEnable()
	{
		if( IsPlayingOnEnable )
			StartTween();
	}
	
	
	private void OnDestroy()
	{
		_isBeingDestroyed = true;
	}
	
	protected virtual void OnDisable()
	{
		//if we are being destroyed, there is no need to reset tweens
		if( !_isBeingDestroyed && IsResettingOnDisable )
			ResetTween();
	}
}
