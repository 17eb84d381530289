/*
 * Moves this transform through a list of phases, each tweening linearly to a target over Duration,
 * with optional start and end delays. In local mode targets are offsets from where the phase
 * begins; otherwise they are absolute world positions. On spawn enable it can cache the current
 * position, reset to it and start, in that order. Loop repeats every iteration forward; otherwise
 * iterations ping-pong, with backward passes retracing the same phases in reverse. Iterations of 0
 * or less run forever.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhasedTweenPosition : PhasedTweenAbstract
{
    [Header("Iteration Settings")]
    public bool Loop;
    [Header("Initial Delay Once - used only before any phase, any iteration")]
    public float InitialDelayOnce;
    private WaitForSeconds _waitInitialDelayOnce;
    public bool ResetPositionToInitialOnGlobalLoop;
    /// <summary>
    /// Set in Awake, and used by Cache and ResetExecution, so those must not run before Awake.
    /// </summary>
    private Transform myTransform;
    [Header("Setup Settings")]
    public bool CacheInEnable = true;
    public bool ResetInEnable = true;
    public bool StartInEnable = true;
    public bool IsLocal = true;
    [Header("Iterations - Set <0 for Infinite")]
    public int Iterations = 1;
    public Vector3 InitialPosition = Vector3.zero;
    [Header("Position Data")]
    public List<PositionPhase> PositionData = new List<PositionPhase>();


    void Awake()
    {
        myTransform = transform;
    }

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
        if (StartInEnable)
        {
            StartExecution();
        }
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();
        IsExecuting = false;
    }

    [ContextMenu("Cache Position")]
    public override void Cache()
    {
        // Stores the world position even in local mode. ResetExecution and the global reset both
        // restore a world position.
        InitialPosition = myTransform.position;
    }

    [ContextMenu("Reset Position")]
    public override void ResetExecution()
    {
        StopExecution();
        // The coroutine is stopped before the snap so it cannot move the transform again
        // afterwards.
        myTransform.position = InitialPosition;
    }

    [ContextMenu("Start Execution")]
    public override void StartExecution()
    {
        StopExecution();
        if (PositionData.Count > 0)
        {
            StartCoroutine("PositionPhasesCoroutine");
        }else
        {
            Debug.LogWarning("No PositionData");
        }
    }

    public override void StopExecution()
    {
        if (IsExecuting)
        {
            StopCoroutine("PositionPhasesCoroutine");
            IsExecuting = false;
        }
    }

    IEnumerator PositionPhasesCoroutine()
    {
        IsExecuting = true;
        // Fixes invalid values in place on the phase objects: Duration 0 or less becomes 1, and a
        // negative delay becomes 1. Wait objects are cached once, so later delay edits keep the
        // old wait time.
        for (int i = 0; i < PositionData.Count; i++)
        {
            var phase = PositionData[i];
            if (phase.Duration <= 0)
            {
                Debug.LogWarning("Duration of " + i + " phase is invalid (<=0), setting to 1 from code!", gameObject);
                phase.Duration = 1;
            }
            if (phase.StartDelay < 0)
            {
                Debug.LogWarning("Start delay of " + i + " phase is invalid (<0), setting to 1 from code!", gameObject);
                phase.StartDelay = 1;
            }
            if (phase.EndDelay < 0)
            {
                Debug.LogWarning("End delay of " + i + " phase is invalid (<0), setting to 1 from code!", gameObject);
                phase.EndDelay = 1;
            }
            if(phase.StartDelay > 0 && phase.StartWait == null)
            {
                phase.StartWait = new WaitForSeconds(phase.StartDelay);
            }
            if (phase.EndDelay > 0 && phase.EndWait == null)
            {
                phase.EndWait = new WaitForSeconds(phase.EndDelay);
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
        int count = 0;
        while (count < Iterations || Iterations <= 0)
        {
            bool forward = (count % 2 == 0 || Loop);
            Vector3 lastEndPosition;
            // In global mode with the reset flag set, each iteration restarts from
            // InitialPosition. Otherwise it continues from wherever the transform currently is.
            if (!IsLocal && ResetPositionToInitialOnGlobalLoop)
            {
                myTransform.position = InitialPosition;
                lastEndPosition = InitialPosition;
            }else
            {
                lastEndPosition = myTransform.position;
            }
            for (
                int i = forward ? 0 : PositionData.Count-1; 
                forward ? i < PositionData.Count : i >=0; 
                i += forward ? 1 : -1 
                )
            {
                var phase = PositionData[i];

                if (forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (!forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }

                Vector3 startPosition = lastEndPosition;

                Vector3 endPosition;
                // Backward in local mode subtracts the offset; for example, a start of (5,0,0)
                // with a target of (2,0,0) ends at (3,0,0). Backward in global mode returns to the
                // previous phase's target, or to InitialPosition for the first phase.
                if (!forward)
                {
                    if (IsLocal)
                    {
                        endPosition = startPosition - phase.TargetPosition;
                    }
                    else
                    {
                        if(i > 0)
                        {
                            endPosition = PositionData[i-1].TargetPosition;
                        }else
                        {
                            endPosition = InitialPosition;
                        }
                    }
                }else
                {
                    // Forward in local mode adds the offset; for example, a start of (1,0,0) plus
                    // (2,0,0) ends at (3,0,0).
                    endPosition = phase.TargetPosition;
                    if (IsLocal)
                    {
                        endPosition += startPosition;
                    }
                }
                if (phase.Duration > 0)
                {
                    float currentDuration = 0;
                    // Interpolates linearly by elapsed frame time. For example, with Duration 2
                    // and 0.5 s elapsed, the factor is 0.25. The factor stays below 1 inside the
                    // loop, so the line after the loop snaps to the exact end position.
                    while (currentDuration < phase.Duration)
                    {
                        float factor = currentDuration / phase.Duration;
                        myTransform.position = startPosition + (endPosition - startPosition) * factor;
                        currentDuration += Time.deltaTime;
                        yield return null;
                    }
                }

                myTransform.position = endPosition;
                // The next phase starts from this exact end, so small frame-time errors do not
                // build up across phases.
                lastEndPosition = endPosition;

                if (!forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }
            }
            count++;
        }
        IsExecuting = false;
    }

    [System.Serializable]
    public class PositionPhase
    {
        public float StartDelay;
        public float EndDelay;
        [HideInInspector]
        public WaitForSeconds StartWait;
        [HideInInspector]
        public WaitForSeconds EndWait;
        public Vector3 TargetPosition = Vector3.zero;
        /// <summary>
        /// Used only when 1 or more. Values of 0 or less are replaced by 1 at the start of the
        /// coroutine.
        /// </summary>
        public float Duration = 1;
    }
}
