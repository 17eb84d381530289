/*
 * Moves a transform from StartPosition toward EndPosition along InterpolationCurve, in world or
 * local space, and fires the inherited Trigger once TotalTime has passed. OnSpawnEnable defaults
 * the target to this transform and, when StartOnEnable is set, calls Reset. Reset records the
 * start time, can capture the current position as StartPosition, and snaps the transform to the
 * curve's value at 0. Update then samples the curve each frame at elapsed time divided by TimeBase
 * until done.
 */
using UnityEngine;
using Belvaren.Systems.TriggerEffect;

public class SimplePositionTween : AbstractTrigger
{
    public Vector3 StartPosition;
    public Vector3 EndPosition;
    public bool UseLocalPosition;
    public bool IsReversed;
    public bool IsLocal;

    [SerializeField] Transform _targetTransform;
    float _startTime;
    bool _isDone = false;

    [Header("Total time is edit-time preview-only")]
    public float TotalTime = 1;
    /// <summary>
    /// Elapsed time is divided by this before sampling: 0.5 s with TimeBase 2 evaluates the curve
    /// at 0.25.
    /// </summary>
    public float TimeBase = 1;
    public AnimationCurve InterpolationCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public bool DoCacheStartPosition = true;
    public bool FaceTheMovement = true;
    public bool StartOnEnable = true;
    
    void OnDrawGizmosSelected()
    {
        // Both points are drawn as world coordinates.
        Gizmos.DrawLine(StartPosition, EndPosition);
    }

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();

        if (_targetTransform == null) _targetTransform = this.transform;

        if (StartOnEnable) Reset();
     }

    public void Reset()
    {
        _isDone = false;
        _startTime = Time.time;

        if (_targetTransform != null)
        {
            if (DoCacheStartPosition)
            {
                if (UseLocalPosition) StartPosition = _targetTransform.localPosition;
                else StartPosition = _targetTransform.position;
            }

            if (UseLocalPosition) _targetTransform.localPosition = GetPosition(0);
            else _targetTransform.position = GetPosition(0);
        }
    }

    void Update()
    {
        float passedTime = Time.time - _startTime;

        if (!_isDone)
        {
            // Once this is true, only Reset clears it, so Trigger fires a single time per Reset.
            _isDone = TotalTime > 0 && passedTime >= TotalTime;

            //Consider this done
            if (_isDone)
            {
                Trigger(gameObject);
            }
            //A progressive tween is in place
            else
            {
                if (FaceTheMovement)
                    _targetTransform.rotation = Quaternion.Euler(0, 0, (EndPosition - StartPosition).ToAngleDegrees());

                if (UseLocalPosition) _targetTransform.localPosition = GetPosition(passedTime / TimeBase);
                else _targetTransform.position = GetPosition(passedTime / TimeBase);
            }
        }
    }

    Vector3 GetPosition(float t)
    {
        // IsReversed feeds the curve 1 - t: with t 0.25, a linear curve is evaluated at 0.75, so a
        // move from (0,0,0) to (10,0,0) gives (7.5,0,0).
        float ratio = InterpolationCurve.Evaluate(IsReversed ? 1 - t : t);
        return (EndPosition - StartPosition) * ratio + StartPosition;
    }
}
