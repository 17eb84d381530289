/*
 * Registers this object's transform as a weighted camera target while it is enabled. It also
 * claims the camera's base Z distance if nothing has modified it, and retries the claim each frame
 * until it succeeds. On disable it removes the target, and it resets the camera Z only if it made
 * the claim, which frees the claim for others.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class CameraAttentionSeeker : MonoBehaviour
{
    public float CameraZOffsetOverride;
    public float Weight = 1;

    private Transform _transform;
    private bool _soughtAttention;

    private void OnEnable()
    {
        if(_transform == null)
            _transform = transform;
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.AddTarget(_transform, Weight);
            // IsBaseZDistanceModified works as the claim flag, because setting BaseZDistance
            // raises it.
            if (!CameraManager.Instance.IsBaseZDistanceModified)
            {
                _soughtAttention = true;
                CameraManager.Instance.BaseZDistance = CameraZOffsetOverride;
            }
        }
    }

    private void Update()
    {
        if (!_soughtAttention 
            && CameraManager.Instance != null 
            && !CameraManager.Instance.IsBaseZDistanceModified)
        {
            _soughtAttention = true;
            CameraManager.Instance.BaseZDistance = CameraZOffsetOverride;
        }
    }

    private void OnDisable()
    {
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.RemoveTarget(_transform);
            // Only the seeker that claimed the distance resets it, so disabling a non-claiming
            // seeker leaves another seeker's override in place.
            if (_soughtAttention)
            {
                CameraManager.Instance.ResetZPosition();
                _soughtAttention = false;
            }
        }
    }
}
