/*
 * Drives a sprite's alpha along AlphaCurve for Iterations passes of Duration seconds each; a new
 * StartBlink either restarts a running blink or is ignored, depending on NewBlinkInterrupts.
 */
using UnityEngine;
using System.Collections;

public class HurtSpriteBlink : MonoBehaviour {

    private bool IsBlinking;
    public SpriteRenderer SpriteToBlink;
    public float Duration = 1f;
    public int Iterations = 1;

    public bool  NewBlinkInterrupts = true;

    public AnimationCurve AlphaCurve;

    public void StartBlink()
    {
        if (NewBlinkInterrupts)
        {
            if (IsBlinking)
            {
                StopCoroutine("Blink");
            }
            StartCoroutine("Blink");
        }
        else if (!IsBlinking)
        {
            StartCoroutine("Blink");
        }
    }

    IEnumerator Blink()
    {
        IsBlinking = true;
        float t = 0f;
        for (int i = 0; i < Iterations; i++)
        {
            while (t < Duration)
            {
                Color c = SpriteToBlink.color;
                c.a = AlphaCurve.Evaluate(t / Duration);
                SpriteToBlink.color = c;
                t += Time.deltaTime;
                yield return null;
            }
            // Carries the overshoot past Duration into the next pass instead of resetting to zero,
            // so the passes stay aligned to total elapsed time.
            t -= Duration;
        }
        IsBlinking = false;
    }
}
