/*
 * Extension that fades an AudioSource's volume to zero over time and then stops it, with an
 * optional easing curve.
 */
using System.Collections;
using UnityEngine;

public static class AudioSourceExtensions
{
    public static void FadeAndStopTimed(this AudioSource source, MonoBehaviour runner, float duration = 0f, AnimationCurve curve = null)
    {
        // A duration of zero or less stops at once; otherwise the fade runs as a coroutine on
        // runner, so runner has to be an active MonoBehaviour.
        if(duration <= 0f)
        {
            source.Stop();
        }
        else
        {
            runner.StartCoroutine(FadeAndStopTimedCRT(source, duration, curve));
        }
    }

    public static IEnumerator FadeAndStopTimedCRT(AudioSource source, float time, AnimationCurve curve)
    {
        if(source == null)
        {
            yield break;
        }

        // Keep the name so it can still be reported once the source is gone
        string precachedSourceName = source.gameObject.name;
        float t = 0f;

        while(t < time)
        {
            if(source == null)
            {
                Debug.LogError("AudioSource stopped existing " + precachedSourceName);
                yield break;
            }

            float sample = t / time;

            if(curve != null)
            {
                sample = curve.Evaluate(sample);
            }

            // Volume starts at 1 whatever its prior value: with time 2 and no curve, t 0.5 gives
            // sample 0.25 and volume 0.75.
            float value = 1f - sample;
            source.volume = value;
            t += Time.deltaTime;

            yield return null;
        }

        source.volume = 0f;
        source.Stop();
    }
}
