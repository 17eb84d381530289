/*
 * Rotates this object's transform about z through a list of angle phases, stepping once per
 * rendered frame. Cache and ResetExecution run on the spawn hook and StartExecution on each
 * enable. The start stops any running RotationPhasesCoroutine and starts a new one by name. Each
 * phase waits, blends from the last end angle to its target with optional shared curve easing,
 * snaps to the target and waits again. Iterations alternate forward and reverse unless Loop is
 * set, and IsLocal makes TargetAngle a relative change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhasedTweenRotation : PhasedTweenAbstract
{
    #region Iteration Settings
    [Header("Iteration Settings")]
    public bool Loop = false;
    #endregion

    #region Initial Delay Once
    [Header("Initial Delay Once - used only before any phase, any iteration")]
    public float InitialDelayOnce = 0;
    /// <summary>
    /// Built once from InitialDelayOnce and then reused.
    /// </summary>
    private WaitForSeconds _waitInitialDelayOnce;
    #endregion

    #region Angle Settings
    /// <summary>
    /// With IsLocal false, each iteration snaps the rotation back to InitialRotation before its
    /// first phase.
    /// </summary>
    public bool ResetAngleToInitialOnGlobalLoop = false;
    /// <summary>
    /// Z angle in degrees captured by Cache. It is read from eulerAngles, so it lies in 0 to 360.
    /// </summary>
    public float InitialRotation;
    #endregion

    #region Shared Data
    [Header("Shared Data")]
    public bool UseSharedAnimationCurve = false;
    /// <summary>
    /// Read only when UseSharedAnimationCurve is on, which means it must then be assigned. Its
    /// input runs over 0 to 1.
    /// </summary>
    public AnimationCurve SharedAnimationCurveTween;
    #endregion

    #region Setup Settings
    [Header("Setup Settings")]
    public bool CacheInEnable = true;
    // Universal
    public bool ResetInEnable = true;
    // Universal
    public bool StartInEnable = true;
    /// <summary>
    /// True makes TargetAngle a change added to the previous end angle; false makes it an absolute
    /// angle.
    /// </summary>
    public bool IsLocal = true;
    #endregion

    #region Iterations
    [Header("Iterations - Set <0 for Infinite")]
    public int Iterations = 1;
    #endregion

    #region Position Data
    [Header("Rotation Data")]
    public List<RotationPhase> RotationData = new List<RotationPhase>();

    [System.Serializable]
    public class RotationPhase
    {
        public float StartDelay = 0;
        public float EndDelay = 0;
        [HideInInspector]
        public WaitForSeconds StartWait;
        [HideInInspector]
        public WaitForSeconds EndWait;
        public float TargetAngle = 90;
        public float Duration = 1;
    }
    #endregion

    #region Timings Management
    private Transform myTransform;

    /// <summary>
    /// Caches the transform once for the per-frame writes.
    /// </summary>
    private void Awake()
    {
        myTransform = transform;
    }

    /// <summary>
    /// Cache and reset run on this hook, while starting is left to OnEachEnable.
    /// </summary>
    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();

        if (CacheInEnable)
        {
            Cache();
        }
        if (ResetInEnable)
        {
            ResetExecution();
        }
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();

        if (StartInEnable)
        {
            StartExecution();
        }
    }

    /// <summary>
    /// Clears the flag on disable so a later StopExecution skips StopCoroutine.
    /// </summary>
    private void OnDisable()
    {
        IsExecuting = false;
    }

    [ContextMenu("Cache Rotation")]
    public override void Cache()
    {
        InitialRotation = myTransform.rotation.eulerAngles.z;
    }

    [ContextMenu("Reset Rotation")]
    public override void ResetExecution()
    {
        StopExecution();

        myTransform.rotation = Quaternion.Euler(0, 0, InitialRotation);
    }


    [ContextMenu("Start Execution")]
    public override void StartExecution()
    {
        StopExecution();

        if (RotationData.Count > 0)
        {
            StartCoroutine("RotationPhasesCoroutine");
        }
        else
        {
            Debug.LogWarning("No RotationData");
        }
    }

    public override void StopExecution()
    {
        if (IsExecuting)
        {
            StopCoroutine("RotationPhasesCoroutine");
            IsExecuting = false;
        }
    }
    #endregion

    /// <summary>
    /// Maps linear progress t through the shared curve when that is enabled, and returns t
    /// unchanged otherwise. The curve's value at 1 is never applied, since each phase snaps to its
    /// exact end angle.
    /// </summary>
    protected float GetInterpolatedValue(float t)
    {
        if (UseSharedAnimationCurve)
        {
            return SharedAnimationCurveTween.Evaluate(t);
        }
        return t;
    }

    /// <summary>
    /// Virtual so a subclass can replace the per-frame driver. StartExecution starts it by name.
    /// </summary>
    protected virtual IEnumerator RotationPhasesCoroutine()
    {
        IsExecuting = true;

        // Rewrites non-positive durations to 1 in place and builds each phase's cached waits once.
        for (int i = 0; i < RotationData.Count; i++)
        {
            RotationPhase p = RotationData[i];
            if (p.Duration <= 0)
            {
                Debug.LogWarning("Duration of " + i + " phase is invalid (<=0), setting to 1 from code!", this.gameObject);
                p.Duration = 1;
            }
            if (p.StartDelay > 0 && p.StartWait == null)
            {
                p.StartWait = new WaitForSeconds(p.StartDelay);
            }
            if (p.EndDelay > 0 && p.EndWait == null)
            {
                p.EndWait = new WaitForSeconds(p.EndDelay);
            }
        }

        if (InitialDelayOnce > 0)
        {
            if (_waitInitialDelayOnce == null)
            {
                _waitInitialDelayOnce = new WaitForSeconds(InitialDelayOnce);
            }
            yield return _waitInitialDelayOnce;
        }



        // Iterations at or below zero run forever. Without Loop, odd iterations play the phases in
        // reverse.
        for (int iteration = 0; iteration < Iterations || Iterations <= 0; iteration++)
        {
            bool forward = iteration % 2 == 0 || Loop;

            float lastEndRotation;
            if (!IsLocal && ResetAngleToInitialOnGlobalLoop)
            {
                myTransform.rotation = Quaternion.Euler(0, 0, InitialRotation);
                lastEndRotation = InitialRotation;
            }
            else
            {
                // Reading eulerAngles.z gives 0 to 360, so a transform at -30 degrees starts from
                // 330. Quaternion.Euler wraps larger sums such as 420 back to the same pose.
                lastEndRotation = myTransform.rotation.eulerAngles.z;
            }

            for (int count = forward ? 0 : RotationData.Count - 1; forward ? count < RotationData.Count : count >= 0; count += forward ? 1 : -1)
            {
                RotationPhase phase = RotationData[count];
                if (forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (!forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }

                var startRotation = lastEndRotation;
                var endRotation = 0f;
                // In local mode, forward adds TargetAngle to the start and backward subtracts it,
                // so 0 plus 90 and back gives 0. In global mode, forward goes to TargetAngle and
                // backward goes to the previous phase's TargetAngle, or to InitialRotation for
                // phase 0.
                if (!forward)
                {
                    if (IsLocal)
                    {
                        endRotation = startRotation - phase.TargetAngle;
                    }
                    else
                    {
                        if (count > 0)
                        {
                            endRotation = RotationData[count - 1].TargetAngle;
                        }
                        else
                        {
                            endRotation = InitialRotation;
                        }
                    }
                }
                else
                {
                    endRotation = phase.TargetAngle;
                    if (IsLocal)
                    {
                        endRotation += startRotation;
                    }
                }
                if (phase.Duration > 0)
                {
                    var currentDuration = 0f;
                    // Steps once per rendered frame by deltaTime, easing progress through
                    // GetInterpolatedValue before blending the two angles.
                    while (currentDuration < phase.Duration)
                    {
                        var x = currentDuration / phase.Duration;
                        x = GetInterpolatedValue(x);
                        myTransform.rotation = Quaternion.Euler(0, 0, startRotation + (endRotation - startRotation) * x);
                        currentDuration += Time.deltaTime;
                        yield return null;
                    }
                }

                myTransform.rotation = Quaternion.Euler(0, 0, endRotation);
                lastEndRotation = endRotation;

                // Backward passes wait StartDelay after the move, mirroring the forward timeline.
                if (!forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }
            }
        }

        IsExecuting = false;
    }
}
