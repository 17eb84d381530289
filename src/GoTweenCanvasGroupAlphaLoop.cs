using System.Collections;
using UnityEngine;

[RequireComponent( typeof( CanvasGroup ) )]
public class GoTweenCanvasGroupAlphaLoop : MonoBehaviour
{
    public bool StartOnEnable = true;
    public bool ResetOnDisable = true;
	public AnimationCurve Curve;
	public bool ResetToStartingPosition = true;
	public float From;
	public float To = 1f;
    public float InitialDelay;
	public bool UseCurve = true;
	public bool IsDelayRelativeToDuration = true;
	public float Duration = 1.0f;
	public bool UseLoop = true;
	public bool UseScaledTime = false;
	
    [Header("Cached")]
    public float OriginalAlpha;
    public float FromCached;
    public float ToCached;


    public CanvasGroup CanvasGroup;

    private bool _didCache = false;
    	

    void OnEnable()
	{
		if (StartOnEnable)
        {
            StartTween();
        }
	}
	

	void Reset()
	{
        CanvasGroup = GetComponent<CanvasGroup>();
    }

    #region public API
    private void Cache()
    {
        if (_didCache) return;

        _didCache = true;

        if (CanvasGroup == null) CanvasGroup = GetComponent<CanvasGroup>();
        OriginalAlpha = Alpha;

        // From is an offset added to the alpha found on first start, not an absolute alpha.
        Alpha = OriginalAlpha + From;
    }

    public void StartTween()
	{
        Cache();
		// Started by name so it can be stopped by name; a running copy is stopped first, so only
		// one writes Alpha.
		StopCoroutine( "Tween" );
		StartCoroutine( "Tween" );
	}


    //moves to the start location
    public void SetToStart()
    {
        Alpha = OriginalAlpha + From;
    }

    //moves to the end location
    public void SetToEnd()
    {
        Alpha = OriginalAlpha + To;
    }

    public float Alpha
    {
        get { return CanvasGroup.alpha; }
        set { CanvasGroup.alpha = value; }
    }

    #endregion


    private IEnumerator Tween()
	{
		// The start is read from the current alpha, not from OriginalAlpha + From.
		FromCached = Alpha;
        ToCached = OriginalAlpha + To;
		float t = 0f;
		int iteration = 0;

        // With IsDelayRelativeToDuration, InitialDelay is a fraction of Duration: 0.5 with
        // Duration 2 waits 1 second.
        float delay = InitialDelay * (IsDelayRelativeToDuration ? Duration : 1f);
        while (t < delay)
        {
            // Despite its name, UseScaledTime set to false is what selects scaled time here, and
            // true selects unscaled.
            t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }

        //reset
        t = 0.0f;

        while (true)
		{
			while( t < Duration )
			{
                t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
                float sampleT = ( t / Duration );

                //change sampleT to 1 - sampleT if needed (because we want to go back)
                if (!UseLoop && iteration % 2 == 1)
                {
                    sampleT = (1 - sampleT);
                }
				
				Alpha = Mathf.Lerp( FromCached, ToCached, UseCurve ? Curve.Evaluate( sampleT ) : sampleT );
				
				yield return null;
			}

            //subtract t by duration instead of setting it to zero - prevent undersampling at the end
            t -= Duration;
			
			++iteration;

			if (Duration <= 0f)
			{
				yield return null;
			}
		}
	}


	/// <summary>
	/// The coroutine already stops when the object disables; this only decides which end alpha it
	/// is left at.
	/// </summary>
	void OnDisable()
	{
        if (ResetOnDisable && _didCache)
        {
            if (ResetToStartingPosition)
            {
                Alpha = OriginalAlpha + From;
            }
            else
            {
                Alpha = OriginalAlpha + To;
            }
        }
	}
}
