using System.Collections;
using UnityEngine;

public class AudioSourcePitchControl : MonoBehaviour
{
    public AudioSource AudioSource;
    public AnimationCurve StartCurve;
    public AnimationCurve EndCurve;
    public float StartTime = 0.5f;
    public float EndTime = 0.5f;

    AnimationCurve _targetCurve;
    float _targetTime;

    [Header("Runtime - do not edit")]
    public float PitchScale = 1f;

    [ContextMenu("Start")]
    public void StartChange()
    {
        StopCoroutine("ChangeCoroutine");
        _targetCurve = StartCurve;
        _targetTime = StartTime;
        StartCoroutine("ChangeCoroutine");
    }

    [ContextMenu("End")]
    public void EndChange(bool instant = false)
    {
        StopCoroutine("ChangeCoroutine");

        if(instant)
        {
            AudioSource.pitch = EndCurve.Evaluate(1f) * PitchScale;
        }
        else
        {
            _targetCurve = EndCurve;
            _targetTime = EndTime;

            StartCoroutine("ChangeCoroutine");
        }
    }


    IEnumerator ChangeCoroutine()
    {
        float startValue = AudioSource.pitch * PitchScale;
        float time = 0f;

        while(time < _targetTime)
        {
            float t = time / _targetTime;
            float v = _targetCurve.Evaluate(t) * PitchScale;
            float newPitch = Mathf.Lerp(startValue, v, t);

            // Some bad value come in, such as NaN
            if(float.IsInfinity(newPitch) || float.IsNaN(newPitch))
            {
                newPitch = 0f;
            }

            AudioSource.pitch = newPitch;
            time += Time.deltaTime;

            yield return null;
        }

        AudioSource.pitch = _targetCurve.Evaluate(1f) * PitchScale;
    }
}
