/*
 * Scales a transform uniformly to InterpolationCurve times Amplitude, after an optional
 * InitialDelay, over Iterations passes that alternate direction. StartTween snaps the scale to the
 * curve's value at 0, then starts the coroutine by name. When ResetToStartOnDisable is set,
 * disabling stops the tween and snaps the scale back to the start value.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SinglePhaseTweenScale : MonoBehaviour
{
    public Transform MyTransform;
    public AnimationCurve InterpolationCurve;
    public float InitialDelay;
    public float Amplitude = 1f;
    public float Duration = 1.0f;
    public bool StartOnEnable;
    /// <summary>
    /// A negative value repeats passes until stopped.
    /// </summary>
    public int Iterations = 1;
    public bool ResetToStartOnDisable = true;
    public bool UseScaledTime = true;

    public void OnEnable()
    {
        if (MyTransform == null)
            MyTransform = transform;

        if (StartOnEnable)
            StartTween();
    }

    void OnDisable()
    {
        if (ResetToStartOnDisable)
        {
            StopTween();
            ResetInstant(true);
        }
    }

    public void StartTween()
    {
        ResetInstant(true);
        StartCoroutine("Tween");
    }

    public void StopTween()
    {
        StopCoroutine("Tween");
    }

    Vector3 GetFinalValue(float t)
    {
        // A curve value of 0.5 with Amplitude 2 gives a scale of (1, 1, 1).
        return InterpolationCurve.Evaluate(t) * Amplitude * Vector3.one;
    }

    public void ResetInstant(bool resetToStart)
    {
        if (MyTransform == null) MyTransform = transform;

        if (resetToStart)
            MyTransform.localScale = GetFinalValue(0);
        else
            MyTransform.localScale = GetFinalValue(1);
    }

    IEnumerator Tween()
    {
        // The delay runs once before the first pass and uses the same time source as the passes.
        if (InitialDelay > 0)
        {
            float timeS = 0;
            while (timeS < InitialDelay)
            {
                timeS += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
                yield return null;
            }
        }

        int currentIteration = 0;
        while (currentIteration < Iterations || Iterations < 0)
        {
            bool forward = currentIteration % 2 == 0;
            
            float t = 0;
            while (t < Duration)
            {
                // With Duration 2 and t 0.5, a forward pass samples 0.25 and a backward pass
                // samples 0.75.
                float s = t / Duration;
                if (!forward)
                    s = 1 - s;
                MyTransform.localScale = GetFinalValue(s);

                t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
                yield return null;
            }

            // The scale is set to the exact end of the pass, because the loop stops before t lands
            // on Duration.
            MyTransform.localScale = GetFinalValue(forward ? 1 : 0);
            currentIteration++;
        }
    }
}
