/*
 * Slides a RectTransform's anchored position between a cached start and an end that equals start
 * plus Offset, using a coroutine. Cache records both ends from the current position, by default on
 * every enable. StartTweenForward and StartTweenReverse copy the ends, in either order, into the
 * working pair the coroutine reads. Both stop any running tween first, so only one coroutine
 * drives the position.
 */
using System.Collections;
using UnityEngine;

public class GoTweenPositionUI : MonoBehaviour
{ 
    public bool CacheOnEnable = true;
    public float Duration = 0.25f;
    public AnimationCurve Curve;
    public bool UseCurve = true;
    public bool UseUnscaledTime = true;
    public bool ResetOnDisable = false;
    public Vector2 Offset = Vector2.zero;


    [Header("Cached")]
    public Vector2 StartValue = Vector2.zero;
    public Vector2 EndValue = Vector2.zero;

    public RectTransform MyRectTransform;

    Vector2 _start;
    Vector2 _end;

	
	void Reset()
	{
        MyRectTransform = GetComponent<RectTransform>();
    }

    public Vector2 Position
    {
        get { return MyRectTransform.anchoredPosition; }
        set { MyRectTransform.anchoredPosition = value; }
    }

	#region public API


    //moving instantly
	public void SetToEndInstant()
	{
        Position = EndValue;
    }

	public void SetToStartInstant()
	{
        Position = StartValue;
    }

    public void Cache()
    {
        StartValue = Position;
        // Example: position (0,0) with Offset (0,100) gives an end of (0,100). Caching again while
        // the position sits at the end moves both values by the offset.
        EndValue = Position + Offset;
    }

    public void OnEnable()
    {
        if (CacheOnEnable)
        {
            Cache();
        }
    }

    //tweening
    public void StartTweenForward()
	{
        // Calls are ignored while the component is disabled or its object is inactive.
        if (enabled && gameObject.activeSelf)
        {
            StopTween();
            _start = StartValue;
            _end = EndValue;
            StartCoroutine("TweenCoroutine");
        }
	}


	public void StartTweenReverse()
	{
        if (enabled && gameObject.activeSelf)
        {
            StopTween();
            _start = EndValue;
            _end = StartValue;
            StartCoroutine("TweenCoroutine");
        }
    }


	public void StopTween()
	{
		StopCoroutine( "TweenCoroutine" );
	}
	#endregion


	IEnumerator TweenCoroutine()
	{
		float t = 0f;
		// With a Duration of zero or less the loop is skipped and the position jumps straight to
		// _end.
		while( t < Duration )
		{
			t += UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			float f = ( t / Duration );
			
			Position = Vector2.Lerp( _start, _end, UseCurve ? Curve.Evaluate( f ) : f );
			yield return null;
		}

        // Places the position exactly on _end, whatever the curve returned at the last sample.
        Position = _end;
    }


	void OnDisable()
	{
        if (ResetOnDisable)
        {
            // Returns to the cached start, not to _start, even when the last tween ran in reverse.
            Position = StartValue;
        }
	}
}
