/*
 * Tweens a transform's local scale with a coroutine that samples ScaleData each frame. StartTween
 * stops any running coroutine and stores the callback. It then initializes ScaleData, fills
 * CachedFrom and CachedTo from the current scale and the To or From settings, and starts the
 * coroutine by name. The scale captured in Awake is the one ResetTween restores, rather than the
 * tween's start value.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tween for anything but affects the scale.
/// </summary>
public class GoTweenSimpleScale : GoTweenBaseBehaviour
{
    public GoTweenExtendedDataScale ScaleData;
    
    /// <summary>
    /// Captured once in Awake, so later scale changes are not reflected in what ResetTween
    /// restores.
    /// </summary>
    [HideInInspector]
    public Vector3 _initialScale; //only need this for resetting back to local scale when inactive for editing purpose

    private Transform _transform;

    private Action<GoTweenBaseBehaviour> _onTweenCompleted;

    public Vector3 Scale
    {
        get { return _transform.localScale; }
        set { _transform.localScale = value; }
    }

    protected void Awake()
    {
        _transform = transform;
        _initialScale = _transform.localScale;
    }

    public override void ResetTween()
    {
        _transform.localScale = _initialScale;
    }

    public void SetToStart()
    {
        Scale = ScaleData.CachedFrom;
    }

    public void SetToEnd()
    {
        Scale = ScaleData.CachedTo;
    }

    /// <summary>
    /// Performs the tween over the duration given.
    /// </summary>
    /// <returns></returns>
    private IEnumerator TweenCoroutine()
    {
        SetToStart();

        var t = 0f;
        var total = ScaleData.Delay + ScaleData.Duration;
        while (t < total)
        {
            if (t > ScaleData.Delay)
            {
                // Example: Delay 0.2, Duration 1, t 0.7 samples progress 0.5. With Duration 0 this
                // line is never reached.
                Scale = ScaleData.GetValue((t - ScaleData.Delay)/ScaleData.Duration, 1f);
            }
            t += ScaleData.GetDeltaTime();
            yield return null;
        }
        // Snaps to the exact cached end, since the last frame usually falls short of it.
        SetToEnd();
        if (_onTweenCompleted != null)
        {
            _onTweenCompleted(this);
        }
    }

    public override void StopTween()
    {
        StopCoroutine("TweenCoroutine");
    }

    public override void StartTween(Action<GoTweenBaseBehaviour> onTweenCompleted = null)
    {
        StopTween();
        _onTweenCompleted = onTweenCompleted;

        ScaleData.Initialize(); //Caches From and To

        // A relative "to" tween adds To to the current scale, e.g. (1,1,1) plus (0.5,0.5,0) ends
        // at (1.5,1.5,1). An absolute one ends at To itself.
        if (ScaleData.IsTo)
        {
            if (ScaleData.IsRelative)
            {
                ScaleData.CachedFrom = Scale;
                ScaleData.CachedTo = Scale + ScaleData.To;
            }
            else
            {
                ScaleData.CachedFrom = Scale;
                ScaleData.CachedTo = ScaleData.To;
            }
        }
        else
        {
            if (ScaleData.IsRelative)
            {
                ScaleData.CachedFrom = Scale + ScaleData.From;
            }
            else
            {
                ScaleData.CachedFrom = ScaleData.From;
            }
            // A "from" tween always ends at the scale the object had when the tween started.
            ScaleData.CachedTo = Scale;
        }
        StartCoroutine("TweenCoroutine");
    }
}
