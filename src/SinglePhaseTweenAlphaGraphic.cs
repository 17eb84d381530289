/*
 * Fades the alpha of a UI Graphic between a start and an end value over Duration, running
 * Iterations passes that alternate direction. StartTween first calls ResetInstant, which both
 * snaps the alpha to the start value and computes the effective start and end alphas that the
 * coroutine reads, then starts the coroutine by name. With RelativeValues those alphas are
 * multiples of a base alpha captured once per component instance. Disabling can stop the fade and
 * snap the alpha back to the start value.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Graphic))]
public class SinglePhaseTweenAlphaGraphic : MonoBehaviour
{
    public Graphic MyGraphic;
    public float Duration = 1.0f;
    public float StartAlpha = 1.0f;
    public bool StartOnEnable;
    /// <summary>
    /// Set only by ResetInstant and read by Tween, so ResetInstant must run before the coroutine,
    /// as StartTween ensures.
    /// </summary>
    float _realStartAlpha;
    public float EndAlpha = .0f;
    float _realEndAlpha;
    float _baseAlpha;
    /// <summary>
    /// Never cleared, so the base alpha stays the value captured at the first reset.
    /// </summary>
    bool _baseAlphaCaptured;
    public bool RelativeValues;
    /// <summary>
    /// A negative value fades back and forth until stopped; zero runs no passes and leaves only the
    /// reset.
    /// </summary>
    public int Iterations = 1;
    public bool ResetToStartOnDisable = true;
    public bool UseScaledTime = true;

    public void OnEnable()
    {
        if (MyGraphic == null)
            MyGraphic = GetComponent<Graphic>();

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

    public void ResetInstant(bool resetToStart)
    {
        if(MyGraphic == null)
            MyGraphic = GetComponent<Graphic>();

        if (RelativeValues)
        {
            // Relative values scale the graphic's alpha as it was at the first reset; e.g. that alpha
            // 0.8 with StartAlpha 0.5 gives 0.4.
            if (!_baseAlphaCaptured)
            {
                _baseAlpha = MyGraphic.color.a;
                _baseAlphaCaptured = true;
            }
            _realStartAlpha = _baseAlpha * StartAlpha;
            _realEndAlpha = _baseAlpha * EndAlpha;
        }
        else
        {
            _realStartAlpha = StartAlpha;
            _realEndAlpha = EndAlpha;
        }

        Color c = MyGraphic.color;
        if(resetToStart)
            c.a = _realStartAlpha;
        else
            c.a = _realEndAlpha;

        MyGraphic.color = c;
    }

    IEnumerator Tween()
    {
        int currentIteration = 0;
        while (currentIteration < Iterations || Iterations < 0)
        {
            float s, e;
            // Even passes run start to end and odd passes run end to start, so Iterations 2 fades
            // out and then back in.
            if (currentIteration % 2 == 0)
            {
                s = _realStartAlpha;
                e = _realEndAlpha;
            }
            else
            {
                s = _realEndAlpha;
                e = _realStartAlpha;
            }

            float t = 0;
            // The color is read once per pass, so its RGB stays as it was when the pass began.
            Color c = MyGraphic.color;

            while (t < Duration)
            {
                // With Duration 1, s 1, e 0 and t 0.25, the alpha is 0.75.
                float a = Mathf.Lerp(s, e, t / Duration);
                c.a = a;
                MyGraphic.color = c;
                // Unscaled time keeps the fade running while Time.timeScale is 0.
                t += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
                yield return null;
            }

            // The loop exits before t lands exactly on Duration, so the end value is set here; a
            // Duration of 0 or less jumps straight to it.
            c.a = e;
            MyGraphic.color = c;
            currentIteration++;
        }
    }
}
