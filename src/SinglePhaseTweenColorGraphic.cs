/*
 * Animates a UI Graphic's whole color between StartColor and EndColor, alternating direction over
 * Iterations passes, with the _isRunning flag guarding against overlapping runs. OnEnable fetches
 * the Graphic, can sample its current color as StartColor, and can start the tween. StartTween can
 * first snap to StartColor, then either restarts a running tween or ignores the call, depending on
 * AllowResetRunning. The flag is cleared when the coroutine finishes, when StopTween runs, or when
 * the object is deactivated.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Graphic))]
public class SinglePhaseTweenColorGraphic : MonoBehaviour
{
    public Graphic MyGraphic;
    public float Duration = 1.0f;
    public Color StartColor = Color.white;
    public bool StartOnEnable;
    public bool ResetToStartOnDisable;
    public bool SampleStartColorInEnable;
    public Color EndColor = new Color(1f, 1f, 1f, .0f);
    /// <summary>
    /// This color is applied only by ResetInstantCustom.
    /// </summary>
    public Color CustomResetColor = Color.white;
    public int Iterations = 1;
    public bool AllowResetRunning;
    bool _isRunning;
    public bool AllowResetInstantOnStartTween = true;

    public void OnEnable()
    {
        // This replaces any Graphic assigned in the inspector with the one on this object.
        MyGraphic = GetComponent<Graphic>();

        if (SampleStartColorInEnable)
        {
            // Sampling happens on every enable, so a color left by an earlier run becomes the new
            // start.
            StartColor = MyGraphic.color;
        }

        if(StartOnEnable)
            StartTween();
    }

    void OnDisable()
    {
        // Deactivating the object ends its coroutines, so the tween is no longer running.
        if (!gameObject.activeInHierarchy)
            _isRunning = false;

        if (ResetToStartOnDisable)
        {
            StopTween();
            ResetInstant(true);
        }
    }

    public void StartTween()
    {
        // Unity cannot start a coroutine on an inactive object, so the call is ignored there.
        if (!gameObject.activeInHierarchy) return;


        // The snap happens before the running check, so even a call that is then ignored resets
        // the color to StartColor.
        if(AllowResetInstantOnStartTween)
            ResetInstant(true);

        if (AllowResetRunning)
        {
            if (_isRunning)
                StopTween();
        }
        else
            if (_isRunning) return;

        _isRunning = true;
        StartCoroutine("Tween");
    }

    public void StopTween()
    {
        // An inactive object has no running coroutines, so only the flag is cleared there.
        _isRunning = false;
        if (!gameObject.activeInHierarchy) return;

        StopCoroutine("Tween");
    }

    public void ResetInstant(bool resetToStart)
    {
        // A Unity object tests false when it is null or destroyed.
        if (MyGraphic)
        {
            Color c = MyGraphic.color;
            if (resetToStart)
                c = StartColor;
            else
                c = EndColor;

            MyGraphic.color = c;
        }
    }

    public void ResetInstantCustom()
    {
        MyGraphic.color = CustomResetColor;
    }

    IEnumerator Tween()
    {
        int currentIteration = 0;
        while (currentIteration < Iterations || Iterations < 0)
        {
            Color s, e;
            // Even passes go from StartColor to EndColor and odd passes go back, so Iterations 2
            // ends on StartColor.
            if (currentIteration % 2 == 0)
            {
                s = StartColor;
                e = EndColor;
            }
            else
            {
                s = EndColor;
                e = StartColor;
            }

            float t = 0;
            Color c = MyGraphic.color;

            while (t < Duration)
            {
                MyGraphic.color = Color.Lerp(s, e, t / Duration);
                // Scaled time only, so the tween freezes while Time.timeScale is 0.
                t += Time.deltaTime;
                yield return null;
            }

            MyGraphic.color = e;
            currentIteration++;
        }

        // With negative Iterations this is never reached, so the flag stays set until StopTween or
        // deactivation.
        _isRunning = false;
    }
}
