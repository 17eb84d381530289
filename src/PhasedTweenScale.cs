/*
 * Tweens this object's local scale through a list of scale phases, stepping once per rendered
 * frame. EnableSetup runs cache, reset and start on either every enable or only the spawn enable,
 * as UseEachEnable picks. StartExecution stops any running ScalePhasesCoroutine and starts a new
 * one by name. Each phase waits, blends from the last end scale to its target with optional shared
 * curve easing, snaps and waits again, with iterations alternating direction unless Loop is set.
 * SetupCurveKeys, run from the context menu, draws one forward pass of the x scale into CurveKeys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhasedTweenScale : PhasedTweenAbstract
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
    private WaitForSeconds WaitInitialDelayOnce;
    #endregion

    #region Angle Settings
    /// <summary>
    /// With IsLocal false, each iteration snaps the scale back to InitialScale before its first
    /// phase.
    /// </summary>
    public bool ResetScaleToInitialOnGlobalLoop = false;
    #endregion

    #region Shared Data
    [Header("Shared Data")]
    public bool UseSharedAnimationCurve = false;
    public AnimationCurve SharedAnimationCurveTween;
    #endregion

    #region Debug
    [Header("Debug")]
    public AnimationCurve CurveKeys;

    /// <summary>
    /// Rebuilds CurveKeys as a preview of the x scale over one forward pass, treating each
    /// TargetScale.x as an added offset. Times are cumulative durations divided by the total, with
    /// delays ignored; values are cumulative scale divided by the largest running value. Example:
    /// InitialScale.x 1 and two phases with TargetScale.x 1 and -0.5, Duration 1 each. The maximum
    /// is 2 and the keys are (0, 0.5), (0.5, 1) and (1, 0.75).
    /// </summary>
    [ContextMenu("Setup Curve Keys")]
    private void SetupCurveKeys()
    {
        var keysArray = new Keyframe[ScaleData.Count + 1];

        var duration = 0f;
        var maxScale = InitialScale.x;
        var currentMaxScale = InitialScale.x;
        for (int i = 0; i < ScaleData.Count; i++)
        {
            duration += ScaleData[i].Duration;
            currentMaxScale += ScaleData[i].TargetScale.x;
            if (currentMaxScale > maxScale)
            {
                maxScale = currentMaxScale;
            }
        }


        var currentDuration = 0f;
        var currentScale = InitialScale.x;
        keysArray[0] = new Keyframe(currentDuration, InitialScale.x / maxScale);
        for (int i = 0; i < ScaleData.Count; i++)
        {
            var p = ScaleData[i];
            currentDuration += p.Duration;
            currentScale += p.TargetScale.x;
            keysArray[i + 1] = new Keyframe(currentDuration / duration, currentScale / maxScale);
        }

        // Removing index 0 once per existing key empties the curve before the new keys go in.
        var curveKeysCount = CurveKeys.length;
        for (int i = 0; i < curveKeysCount; i++)
        {
            CurveKeys.RemoveKey(0);
        }
        for (int i = 0; i < keysArray.Length; i++)
        {
            CurveKeys.AddKey(keysArray[i]);
        }
    }
    #endregion

    #region Setup Settings
    [Header("Setup Settings")]
    public bool CacheInEnable = true;
    // Universal
    public bool ResetInEnable = true;
    // Universal
    public bool StartInEnable = true;
    /// <summary>
    /// Chooses the hook that runs EnableSetup: every enable when true, only the spawn enable when
    /// false.
    /// </summary>
    public bool UseEachEnable = true;
    /// <summary>
    /// True makes TargetScale an offset added to the previous end scale; false makes it an absolute
    /// scale.
    /// </summary>
    public bool IsLocal = true;
    #endregion

    #region Iterations
    [Header("Iterations - Set <0 for Infinite")]
    public int Iterations = 1;
    #endregion

    #region Position Data
    /// <summary>
    /// Scale captured by Cache. ResetExecution restores it, and global backward passes end on it.
    /// </summary>
    public Vector3 InitialScale = Vector3.one;
    [Header("Scale Data")]
    public List<ScalePhase> ScaleData = new List<ScalePhase>();

    [System.Serializable]
    public class ScalePhase
    {
        public float StartDelay = 0;
        public float EndDelay = 0;
        [HideInInspector]
        public WaitForSeconds StartWait;
        [HideInInspector]
        public WaitForSeconds EndWait;
        /// <summary>
        /// Per-axis target with a default of Vector3.one. In local mode that adds 1 to each axis
        /// per forward phase.
        /// </summary>
        public Vector3 TargetScale = Vector3.one;
        public float Duration = 1;
    }
    #endregion

    #region Timings Management
    private Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();

        if (UseEachEnable)
        {
            EnableSetup();
        }
    }

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();

        if (!UseEachEnable)
        {
            EnableSetup();
        }
    }

    /// <summary>
    /// Runs cache, then reset, then start, each behind its own flag. With cache and reset both on,
    /// the reset leaves the scale as it was and only stops any run in progress.
    /// </summary>
    public void EnableSetup()
    {
        if (CacheInEnable)
        {
            Cache();
        }
        if (ResetInEnable)
        {
            ResetExecution();
        }
        if (StartInEnable)
        {
            StartExecution();
        }
    }

    /// <summary>
    /// Clears the flag so a later StopExecution skips StopCoroutine.
    /// </summary>
    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        IsExecuting = false;
    }

    /// <summary>
    /// Passes linear progress through the shared curve when that is enabled, and returns it
    /// unchanged otherwise. Each phase still ends on its exact scale.
    /// </summary>
    protected float GetInterpolatedValue(float t)
    {
        if (UseSharedAnimationCurve)
        {
            return SharedAnimationCurveTween.Evaluate(t);
        }
        return t;
    }

    [ContextMenu("Cache Scale")]
    public override void Cache()
    {
        InitialScale = myTransform.localScale;
    }

    [ContextMenu("Reset Scale")]
    public override void ResetExecution()
    {
        StopExecution();

        myTransform.localScale = InitialScale;
    }

    [ContextMenu("Start Execution")]
    public override void StartExecution()
    {
        // Stopping first keeps at most one ScalePhasesCoroutine running. The name must match the
        // one in StopExecution.
        StopExecution();

        if (ScaleData.Count > 0)
        {
            StartCoroutine("ScalePhasesCoroutine");
        }
        else
        {
            Debug.LogWarning("No ScaleData");
        }
    }

    public override void StopExecution()
    {
        if (IsExecuting)
        {
            StopCoroutine("ScalePhasesCoroutine");
            IsExecuting = false;
        }
    }
    #endregion

    private IEnumerator ScalePhasesCoroutine()
    {
        IsExecuting = true;

        // Rewrites non-positive durations to 1 in place and builds each phase's cached waits once.
        for (int i = 0; i < ScaleData.Count; i++)
        {
            ScalePhase p = ScaleData[i];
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
            if (WaitInitialDelayOnce == null)
            {
                WaitInitialDelayOnce = new WaitForSeconds(InitialDelayOnce);
            }
            yield return WaitInitialDelayOnce;
        }



        // Iterations at or below zero run forever. Without Loop, odd iterations play the phases
        // last to first.
        for (int iteration = 0; iteration < Iterations || Iterations <= 0; iteration++)
        {
            bool forward = iteration % 2 == 0 || Loop;

            Vector3 lastEndScale;
            if (!IsLocal && ResetScaleToInitialOnGlobalLoop)
            {
                myTransform.localScale = InitialScale;
                lastEndScale = InitialScale;
            }
            else
            {
                lastEndScale = myTransform.localScale;
            }

            for (int count = forward ? 0 : ScaleData.Count - 1; forward ? count < ScaleData.Count : count >= 0; count += forward ? 1 : -1)
            {
                ScalePhase phase = ScaleData[count];
                // Forward passes wait StartDelay before the move; backward passes wait EndDelay
                // instead, mirroring the timeline.
                if (forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (!forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }

                var startScale = lastEndScale;
                var endScale = Vector3.zero;
                // In local mode, forward adds TargetScale and backward subtracts it, so (1,1,1)
                // plus (1,1,1) gives (2,2,2) and going back gives (1,1,1). In global mode, forward
                // goes to TargetScale and backward goes to the previous phase's TargetScale, or to
                // InitialScale for phase 0.
                if (!forward)
                {
                    if (IsLocal)
                    {
                        endScale = startScale - phase.TargetScale;
                    }
                    else
                    {
                        if (count > 0)
                        {
                            endScale = ScaleData[count - 1].TargetScale;
                        }
                        else
                        {
                            endScale = InitialScale;
                        }
                    }
                }
                else
                {
                    endScale = phase.TargetScale;
                    if (IsLocal)
                    {
                        endScale += startScale;
                    }
                }
                if (phase.Duration > 0)
                {
                    var currentDuration = 0f;
                    // Per-frame steps by deltaTime. The snap after the loop sets the exact end
                    // scale, which then becomes the start of the next phase.
                    while (currentDuration < phase.Duration)
                    {
                        var x = currentDuration / phase.Duration;
                        myTransform.localScale = startScale + (endScale - startScale) * GetInterpolatedValue(x);
                        currentDuration += Time.deltaTime;
                        yield return null;
                    }
                }

                myTransform.localScale = endScale;
                lastEndScale = endScale;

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
