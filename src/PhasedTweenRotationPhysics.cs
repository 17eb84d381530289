/*
 * Instead of the base coroutine, computes the angle as a closed-form function of elapsed time and
 * writes it to a Rigidbody2D on each physics step. StartExecution and StopExecution only toggle
 * IsExecuting. FixedUpdate passes the time since _startTimeOffset to Angle, which reuses the base
 * class's phase list, Loop, Iterations, IsLocal and easing. The timeline origin moves only on
 * spawn and on ResetExecution.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PhasedTweenRotationPhysics : PhasedTweenRotation
{
    #region RigidbodyReference
    private Rigidbody2D _myRigidbody;

    public Rigidbody2D MyRigidbody
    {
        get
        {
            if (_myRigidbody == null)
            {
                _myRigidbody = GetComponent<Rigidbody2D>();
            }
            return _myRigidbody;
        }
    }
    #endregion

    /// <summary>
    /// Time.time at which the current timeline began. It is set on spawn and on every reset, but
    /// not on start.
    /// </summary>
    private float _startTimeOffset;
    /// <summary>
    /// When true, resetting and starting capture the body's current angle as InitialRotation
    /// instead of forcing the body back to it.
    /// </summary>
    public bool DoCacheRotationOnReset = false;
    /// <summary>
    /// Seconds since _startTimeOffset, refreshed on each physics step while executing.
    /// </summary>
    public float CurrentTime;

    /// <summary>
    /// The base hook already runs Cache and ResetExecution, which resolve to the overrides here;
    /// the timeline origin is then set again.
    /// </summary>
    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();

        _startTimeOffset = Time.time;
    }

    [ContextMenu("Cache Rotation")]
    public override void Cache()
    {
        InitialRotation = MyRigidbody.rotation;
    }

    [ContextMenu("Reset Rotation")]
    public override void ResetExecution()
    {
        StopExecution();
        _startTimeOffset = Time.time;

        // Either captures the current angle or pushes the body back to InitialRotation, so the two
        // agree when the timeline restarts.
        if (DoCacheRotationOnReset)
        {
            InitialRotation = MyRigidbody.rotation;
        }
        else
        {
            MyRigidbody.rotation = InitialRotation;
        }
    }


    [ContextMenu("Start Execution")]
    public override void StartExecution()
    {
        StopExecution();

        if (RotationData.Count > 0)
        {
            if (DoCacheRotationOnReset)
            {
                InitialRotation = MyRigidbody.rotation;
            }

            IsExecuting = true;
        }
        else
        {
            Debug.LogWarning("No RotationData");
        }
    }

    /// <summary>
    /// Clearing the flag is all that stops FixedUpdate from writing the angle.
    /// </summary>
    public override void StopExecution()
    {
        if (IsExecuting)
        {
            IsExecuting = false;
        }
    }

    /// <summary>
    /// Returns the angle at a given time since the timeline origin, with no stepping state. Full
    /// passes give a base angle, and the remainder of the current pass is walked phase by phase.
    /// Example: one phase with Duration 2, TargetAngle 90 and no delays, with IsLocal on, Loop off,
    /// Iterations 3 and InitialRotation 0. At time 5, two passes are done, the base is 0 and the
    /// remainder 1 gives 45. At time 7, three passes are done, so it returns 90 and stops.
    /// </summary>
    public float Angle(float time)
    {
        // Before the initial delay has passed, time is held at zero and leaves no full pass counted.
        time = Mathf.Max(0f, time - InitialDelayOnce);

        // Length and total angle of one pass, summing every phase's delays, duration and
        // TargetAngle.
        var phasesTime = 0f;
        var phasesFullAngle = 0f;
        for (int i = 0; i < RotationData.Count; i++)
        {
            var p = RotationData[i];
            phasesTime += p.Duration + p.EndDelay + p.StartDelay;
            phasesFullAngle += p.TargetAngle;
        }

        var fullLoopsCounted = 0;
        if (time >= phasesTime)
        {
            fullLoopsCounted = Mathf.FloorToInt(time / phasesTime);
        }

        // After the last finite pass, no Loop clamps to the final pass and stops execution, while
        // with Loop the pass count drops back to 0.
        bool noMoreLoops = false;
        if (Iterations > 0 && fullLoopsCounted >= Iterations)
        {
            if (!Loop)
            {
                noMoreLoops = true;
                fullLoopsCounted = Iterations;
            }
            else
            {
                fullLoopsCounted = 0;
            }
        }

        // Local base angle: Loop adds the full angle per pass. Without Loop, even passes sit at
        // InitialRotation and odd ones at InitialRotation plus the full angle, matching the
        // ping-pong.
        var fullLoopsAngles = InitialRotation;
        if (Loop)
        {
            fullLoopsAngles += phasesFullAngle * fullLoopsCounted;
        }
        else
        {
            fullLoopsAngles += fullLoopsCounted % 2 == 0 ? 0 : phasesFullAngle;
        }

        // Global mode replaces the base with an absolute angle: the last phase's target after an
        // odd pass or with Loop, otherwise InitialRotation. RotationData must be non-empty here.
        if (!IsLocal)
        {
            if (Loop)
            {
                fullLoopsAngles = fullLoopsCounted > 0 ? RotationData[RotationData.Count - 1].TargetAngle : InitialRotation;
            }
            else
            {
                fullLoopsAngles = fullLoopsCounted % 2 == 0 ? InitialRotation : RotationData[RotationData.Count - 1].TargetAngle;
            }
        }

        if (noMoreLoops)
        {
            StopExecution();
            return fullLoopsAngles;
        }

        // Time within the current pass. Odd passes without Loop run backward, as in the coroutine.
        time = Mathf.Repeat(time, phasesTime);
        bool forward = fullLoopsCounted % 2 == 0 || Loop;
        if (IsLocal)
        {
            if (forward) // forward
            {
                for (int count = 0; count < RotationData.Count; count++)
                {
                    RotationPhase p = RotationData[count];

                    // Each phase is checked as start delay, movement, then end delay. A completed
                    // phase adds its full angle, and its time is removed before the next phase is
                    // checked.
                    if (time <= p.StartDelay)
                    {
                        break;
                    }

                    if (time > p.StartDelay && time <= p.StartDelay + p.Duration) // forward
                    {
                        var phaseTimePercent = Mathf.InverseLerp(p.StartDelay, p.StartDelay + p.Duration, time);
                        phaseTimePercent = GetInterpolatedValue(phaseTimePercent) * p.TargetAngle;
                        fullLoopsAngles += phaseTimePercent;

                        break;
                    }

                    if (time > p.StartDelay + p.Duration && time <= p.StartDelay + p.Duration + p.EndDelay)
                    {
                        fullLoopsAngles += p.TargetAngle;
                        break;
                    }

                    time -= p.StartDelay + p.Duration + p.EndDelay;
                    fullLoopsAngles += p.TargetAngle;
                }
            }
            else //backward
            {
                // Backward reverses the order inside each phase, end delay first, and subtracts
                // from the base. In the example above at time 3, the base is 90 and the remainder
                // 1 gives 90 minus 45, so 45.
                for (int count = RotationData.Count - 1; count >= 0; count--)
                {
                    RotationPhase p = RotationData[count];

                    if (time < p.EndDelay)
                    {
                        break;
                    }

                    if (time <= p.EndDelay + p.Duration)
                    {
                        var phaseTimePercent = Mathf.InverseLerp(p.EndDelay, p.EndDelay + p.Duration, time);
                        phaseTimePercent = GetInterpolatedValue(phaseTimePercent) * p.TargetAngle;
                        fullLoopsAngles -= phaseTimePercent;

                        break;
                    }

                    if (time > p.EndDelay + p.Duration && time <= p.EndDelay + p.Duration + p.StartDelay)
                    {
                        fullLoopsAngles -= p.TargetAngle;
                        break;
                    }

                    time -= p.EndDelay + p.Duration + p.StartDelay;
                    fullLoopsAngles -= p.TargetAngle;
                }
            }
        }
        else
        {
            if (forward) // forward
            {
                for (int count = 0; count < RotationData.Count; count++)
                {
                    RotationPhase p = RotationData[count];

                    if (time <= p.StartDelay)
                    {
                        break;
                    }

                    if (time > p.StartDelay && time <= p.StartDelay + p.Duration) // forward
                    {
                        var phaseTimePercent = Mathf.InverseLerp(p.StartDelay, p.StartDelay + p.Duration, time);
                        // Global forward blends from the previous end angle toward this phase's
                        // absolute target, and leaves it there once the phase completes.
                        fullLoopsAngles = Mathf.Lerp(fullLoopsAngles, p.TargetAngle, GetInterpolatedValue(phaseTimePercent));

                        break;
                    }

                    if (time > p.StartDelay + p.Duration && time <= p.StartDelay + p.Duration + p.EndDelay)
                    {
                        fullLoopsAngles = p.TargetAngle;
                        break;
                    }

                    time -= p.StartDelay + p.Duration + p.EndDelay;
                    fullLoopsAngles = p.TargetAngle;
                }
            }
            else //backward
            {
                for (int count = RotationData.Count - 1; count >= 0; count--)
                {
                    RotationPhase p = RotationData[count];

                    if (time < p.EndDelay)
                    {
                        break;
                    }

                    if (time <= p.EndDelay + p.Duration)
                    {
                        var phaseTimePercent = Mathf.InverseLerp(p.EndDelay, p.EndDelay + p.Duration, time);

                        // Global backward heads from this phase's target to the previous phase's
                        // target, or to InitialRotation for phase 0.
                        var previousPhaseAngle = count == 0 ? InitialRotation : RotationData[count - 1].TargetAngle;

                        fullLoopsAngles = Mathf.Lerp(p.TargetAngle, previousPhaseAngle, GetInterpolatedValue(phaseTimePercent));

                        break;
                    }

                    if (time > p.EndDelay + p.Duration && time <= p.EndDelay + p.Duration + p.StartDelay)
                    {
                        fullLoopsAngles = count == 0 ? InitialRotation : RotationData[count - 1].TargetAngle;
                        break;
                    }

                    time -= p.EndDelay + p.Duration + p.StartDelay;
                    fullLoopsAngles = count == 0 ? InitialRotation : RotationData[count - 1].TargetAngle;
                }
            }
        }
        return fullLoopsAngles;
    }

    /// <summary>
    /// Runs on the physics step and sets Rigidbody2D.rotation directly from the elapsed time.
    /// </summary>
    private void FixedUpdate()
    {
        if (IsExecuting)
        {
            CurrentTime = Time.time - _startTimeOffset;
            MyRigidbody.rotation = Angle(CurrentTime);
        }
    }

}
