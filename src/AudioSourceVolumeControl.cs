using System.Collections;
using UnityEngine;

public class AudioSourceVolumeControl : MonoBehaviour
{
    public AudioSource AudioSource;
    public AnimationCurve StartCurve;
    public AnimationCurve EndCurve;
    public float StartTime = 0.5f;
    public float EndTime = 0.5f;

    AnimationCurve _targetCurve;
    float _targetTime;

    [Header("Runtime - do not edit")]
    public float VolumeScale = 1f;

    [ContextMenu("Start")]
    public void StartChange()
    {
        StopCoroutine("ChangeCoroutine");
        _targetCurve = StartCurve;
        _targetTime = StartTime;
        StartCoroutine("ChangeCoroutine");
    }

    [ContextMenu("End")]
    public void EndChangeNonInstant()
    {
        EndChange(false);
    }

    public void EndChange(bool instant = false)
    {
        StopCoroutine("ChangeCoroutine");

        if (instant)
        {
            AudioSource.volume = EndCurve.Evaluate(1f) * VolumeScale;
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
        float startValue = AudioSource.volume * VolumeScale;
        float time = 0f;

        while (time < _targetTime)
        {
            float t = time / _targetTime;
            float v = _targetCurve.Evaluate(t) * VolumeScale;
            AudioSource.volume = Mathf.Lerp(startValue, v, t);
            time += Time.deltaTime;

            yield return null;
        }

        AudioSource.volume = _targetCurve.Evaluate(1f) * VolumeScale;
    }
}
