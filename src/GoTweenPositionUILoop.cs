using System.Collections;
using Advance.Unity.GoTweenExtension;
using UnityEngine;

/// <summary>
/// Adjusts the anchored position of a rect transform over a smoothed curve from parameters. To be used for UIs. Non-allocating.
/// </summary>
public class GoTweenPositionUILoop : MonoBehaviour
{
    /// <summary>
    /// Sampled with the normalized time 0..1 when UseCurve is on; its output is the lerp factor
    /// between FromCached and ToCached.
    /// </summary>
    public AnimationCurve Curve;
    public float InitialDelay;
    public bool UseScaledTime;
    [Header("Cached")]
    public Vector2 OriginalPosition;
    public Vector2 FromCached;
    public Vector2 ToCached;
    public RectTransform RectTransform;

    /// <summary>
    /// Guards Cache so OriginalPosition is captured once; re-enabling the object does not re-base
    /// it on the already shifted position.
    /// </summary>
    private bool _didCache;
    
    public bool StartOnEnable = true;
    public bool ResetOnDisable = true;
    public bool ResetToStartingPosition = true;
    public Vector2 From = Vector2.zero;
    public Vector2 To = Vector2.up;
    public bool UseCurve = true;
    public bool IsDelayRelativeToDuration = true;
    public float Duration = 1f;
    public bool UseLoop = true;

    /// <summary>
    /// With StartOnEnable, every enable starts a new Tween coroutine on top of the cached origin.
    /// </summary>
    private void OnEnable()
    {
        if (StartOnEnable)
        {
            StartTween();
        }
    }

    /// <summary>
    /// Caches relevant values at startup or on first tween.
    /// </summary>
    private void Cache()
    {
        if (_didCache)
        {
            return;
        }
        _didCache = true;

        RectTransform = GetComponent<RectTransform>();
        // From and To are offsets from this first anchored position, not absolute positions.
        OriginalPosition = Position;
        // The object jumps to the From offset immediately, so the first frame before the delay
        // already shows the start.
        Position = OriginalPosition + From;
    }

    /// <summary>
    /// Starts the tween coroutine. Caches first.
    /// </summary>
    public void StartTween()
    {
        Cache();

        // Started by name so it can be stopped by name; a string-started coroutine cannot be
        // stopped by passing the IEnumerator.
        StopCoroutine("Tween");
        StartCoroutine("Tween");
    }

    /// <summary>
    /// Sets the position to the starting position.
    /// </summary>
    public void SetToStart()
    {
        Position = OriginalPosition + From;
    }

    /// <summary>
    /// Sets the position to the ending position.
    /// </summary>
    public void SetToEnd()
    {
        Position = OriginalPosition + To;
    }

    /// <summary>
    /// Gets/Sets the actual anchored position.
    /// </summary>
    public Vector2 Position
    {
        get { return RectTransform.anchoredPosition; }
        set { RectTransform.anchoredPosition = value; }
    }

    /// <summary>
    /// Performs the tween over the duration given.
    /// </summary>
    /// <returns></returns>
    private IEnumerator Tween()
    {
        // Starts from wherever the element currently is, which after Cache is OriginalPosition +
        // From.
        FromCached = Position;
        ToCached = OriginalPosition + To;

        var t = 0f;
        var iteration = 0;
        // With the relative delay, InitialDelay 0.5 and Duration 2 wait 1 second; otherwise
        // InitialDelay is in seconds.
        float delay = InitialDelay*(IsDelayRelativeToDuration ? Duration : 1f);
        while (t < delay)
        {
            // The flag reads inverted from its name: true uses scaled Time.deltaTime and false
            // uses unscaled time.
            t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }

        t = 0f;
        // Runs until the coroutine is stopped or the object is disabled.
        while (true)
        {
            while (t < Duration)
            {
                t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
                // Can exceed 1 on the last frame of a pass, for example t 1.02 with Duration 1
                // gives 1.02.
                float sampleT = t/Duration;
                // When UseLoop is off, odd passes play backwards, so the motion ping-pongs; with
                // it on, each pass restarts from FromCached.
                if (!UseLoop && iteration%2 == 1)
                {
                    sampleT = 1f - sampleT; //loop will be backwards
                }
                Position = Vector2.Lerp(FromCached, ToCached, UseCurve ? Curve.Evaluate(sampleT) : sampleT);
                yield return null;
            }
            // Carries the overshoot into the next pass instead of zeroing it, so passes stay in
            // step with elapsed time.
            if (Duration <= 0f) yield return null;
            t -= Duration;
            iteration++;
        }
    }

    private void OnDisable()
    {
        // Disabling also stops the coroutine, so the reset leaves the element at a fixed end
        // instead of mid-tween.
        if (ResetOnDisable && _didCache)
        {
            if (ResetToStartingPosition)
            {
                Position = OriginalPosition + From;
            }
            else
            {
                Position = OriginalPosition + To;
            }
        }
    }
}
