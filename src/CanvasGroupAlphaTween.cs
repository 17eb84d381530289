/*
 * Animates a CanvasGroup's alpha between StartValue and EndValue over Duration seconds, forward or
 * in reverse, through one coroutine started by name. Each start first stops any running one, so
 * only a single tween writes alpha at a time.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Canvas group alpha tween.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupAlphaTween : MonoBehaviour
{
    public CanvasGroup CG;

    public bool ResetOnDisable;
    public float ResetOnDisableAlpha;

    public float StartValue;
    public float EndValue = 1.0f;
    public bool UseStartEndValue;

    public float Duration = 0.25f;

    public bool UseCurve = true;
    public AnimationCurve Curve;

    public bool UseUnscaledTime = true;

    float _start, _end;

    void Reset()
    {
        CG = GetComponent<CanvasGroup>();
    }

    public void SetToEndInstant()
    {
        CG.alpha = EndValue;
    }

    public void SetToStartInstant()
    {
        CG.alpha = StartValue;
    }

    public void StartTweenForward()
    {
        if (enabled && gameObject.activeSelf)
        {
            StopTween();
            // Without UseStartEndValue the tween begins from the current alpha, so reversing
            // mid-fade continues smoothly instead of jumping.
            _start = UseStartEndValue ? StartValue : CG.alpha;
            _end = EndValue;
            StartCoroutine("TweenCoroutine");
        }
    }

    public void StartTweenReverse()
    {
        if (enabled && gameObject.activeSelf)
        {
            StopTween();
            _start = UseStartEndValue ? EndValue : CG.alpha;
            _end = StartValue;
            StartCoroutine("TweenCoroutine");
        }
    }

    public void StopTween()
    {
        StopCoroutine("TweenCoroutine");
    }

    void OnDisable()
    {
        if(ResetOnDisable)
        {
            CG.alpha = ResetOnDisableAlpha;
        }
    }

    IEnumerator TweenCoroutine()
    {
        float t = 0.0f;
        while(t < Duration)
        {
            t += UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // With Duration 0.25 and t at 0.1, fraction is 0.4; on the last frame fraction can
            // pass 1, which Mathf.Lerp clamps.
            float fraction = t / Duration;
            CG.alpha = Mathf.Lerp(_start, _end, UseCurve ? Curve.Evaluate(fraction) : fraction);
            yield return null;
        }
        // Snaps to the exact target, and also handles a Duration of zero or less, where the loop
        // never runs.
        CG.alpha = _end;
    }

}
