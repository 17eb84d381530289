using System.Collections;
using Advance.Unity.GoTweenExtension;
using UnityEngine;

/// <summary>
/// Adjusts the color of an spriterenderer over a smoothed curve from parameters. Non-allocating.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class GoTweenSpriteRendererColorLoop : MonoBehaviour
{
    /// <summary>
    /// Maps the normalized pass time to the lerp factor when UseCurve is on.
    /// </summary>
    public AnimationCurve Curve;
    public float InitialDelay;
    public bool UseScaledTime;
    [Header("Cached")]
    public Color FromCached;
    public Color ToCached;
    public SpriteRenderer SpriteRenderer;

    /// <summary>
    /// Makes Cache run once per component lifetime.
    /// </summary>
    private bool _didCache;
    
    public bool StartOnEnable = true;
    public bool ResetOnDisable = true;
    public bool ResetToStartingPosition = true;
    /// <summary>
    /// White with white is a no-op until From or To is changed.
    /// </summary>
    public Color From = Color.white;
    public Color To = Color.white;
    public bool UseCurve = true;
    public bool IsDelayRelativeToDuration = true;
    public float Duration = 1f;
    public bool UseLoop = true;
    
    private void OnEnable()
    {
        if (StartOnEnable)
        {
            StartTween();
        }
    }

    /// <summary>
    /// Reset runs in the editor when the component is added or reset, and pre-fills the reference.
    /// </summary>
    private void Reset()
    {
        SpriteRenderer = GetComponent<SpriteRenderer>();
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

        if (SpriteRenderer == null)
        {
            SpriteRenderer = GetComponent<SpriteRenderer>();
        }
        // Shows the start colour immediately, before any delay.
        Color = From;
    }

    /// <summary>
    /// Starts the tween coroutine. Caches first.
    /// </summary>
    public void StartTween()
    {
        Cache();

        // Started by name so it can be stopped by name.
        StopCoroutine("Tween");
        StartCoroutine("Tween");
    }

    /// <summary>
    /// Sets the color to the starting color.
    /// </summary>
    public void SetToStart()
    {
        Color = From;
    }

    /// <summary>
    /// Sets the color to the ending color.
    /// </summary>
    public void SetToEnd()
    {
        Color = To;
    }

    /// <summary>
    /// Gets/Sets the actual sprite renderer color.
    /// </summary>
    public Color Color
    {
        get { return SpriteRenderer.color; }
        set { SpriteRenderer.color = value; }
    }

    /// <summary>
    /// Performs the tween over the duration given.
    /// </summary>
    /// <returns></returns>
    private IEnumerator Tween()
    {
        // Copied once per start; edits to From or To apply only on the next start.
        FromCached = From;
        ToCached = To;

        var t = 0f;
        var iteration = 0;
        // With the relative delay, InitialDelay 0.25 and Duration 2 wait 0.5 seconds.
        float delay = InitialDelay*(IsDelayRelativeToDuration ? Duration : 1f);
        while (t < delay)
        {
            // The flag reads inverted from its name: true uses scaled time and false uses unscaled
            // time.
            t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }

        t = 0f;
        // Loops until the coroutine is stopped or the object is disabled.
        while (true)
        {
            while (t < Duration)
            {
                t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
                float sampleT = t/Duration;
                // With UseLoop off, odd passes run To to From, so the colour ping-pongs.
                if (!UseLoop && iteration%2 == 1)
                {
                    sampleT = 1f - sampleT; //loop will be backwards
                }
                Color = Color.Lerp(FromCached, ToCached, UseCurve ? Curve.Evaluate(sampleT) : sampleT);
                yield return null;
            }
            // Keeps the overshoot in the next pass's time.
            if (Duration <= 0f) yield return null;
            t -= Duration;
            iteration++;
        }
    }

    private void OnDisable()
    {
        // The Position in the flag name means colour here: true restores From and false restores
        // To.
        if (ResetOnDisable && _didCache)
        {
            if (ResetToStartingPosition)
            {
                Color = From;
            }
            else
            {
                Color = To;
            }
        }
    }
}
