/*
 * Rotates a pooled object each time it is enabled, optionally resetting it to a preset rotation
 * first, then easing its Euler angles toward a target over Duration as shaped by
 * InterpolationCurve. The coroutine uses the transform cached in OnFirstEnable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateOnEnable : PoolSpawnedMonoBehaviour {
    public bool UseInitialRotation;
    public Vector3 InitialRotation = Vector3.zero;
    public bool IsTargetRotationOffset = true;
    public Vector3 TargetRotation = Vector3.zero;
    public float Duration = 1f;
    public bool UseScaledTime = true;
    public AnimationCurve InterpolationCurve;
   
    Transform _transform;
    protected override void OnFirstEnable() {
        base.OnFirstEnable();
        _transform = transform;
    }

    protected override void OnEachEnable() {
        base.OnEachEnable();
        if(UseInitialRotation) {
            _transform.rotation = Quaternion.Euler( InitialRotation);
        }
        StartCoroutine( "RotationCoroutine");
    }

    IEnumerator RotationCoroutine() {
        float time = 0f;
        Vector3 startQ = _transform.rotation.eulerAngles;
        // Offset mode adds to the start angles: start (0,90,0) plus target (0,180,0) ends at
        // (0,270,0).
        Vector3 endQ = IsTargetRotationOffset ? TargetRotation + startQ : TargetRotation;
        while(time < Duration) {
            var t = InterpolationCurve.Evaluate( time / Duration);
            // Lerping Euler angles rather than quaternions lets a 360-degree target make a full
            // turn.
            _transform.rotation = Quaternion.Euler( Vector3.Lerp( startQ, endQ, t));
            time += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            yield return null;
        }
        // Snaps to the exact end, since the last loop step stops short of t = 1 and a Duration of
        // zero or less skips the loop.
        _transform.rotation = Quaternion.Euler( endQ);
    }
}
