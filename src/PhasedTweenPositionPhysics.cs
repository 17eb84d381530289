/*
 * Drives a Rigidbody2D through a list of position phases, with one coroutine step per physics
 * step. Cache stores the current position. ResetExecution stops any run and restores that
 * position. StartExecution stops any run and starts PositionPhasesCoroutine by name, and
 * StopExecution stops it by the same name while IsExecuting is set. Every read and write of
 * position goes through LocalSpaceRigidbodyPosition, so with UseCurrentLocalAxis each phase is
 * expressed in a reference body's frame. Iterations alternate forward and reverse unless Loop is
 * set, and IsLocal makes targets offsets from the previous end rather than absolute positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PhasedTweenPositionPhysics : PhasedTweenAbstract
{
    #region Iteration Settings
    [Header("Iteration Settings")]
    public bool Loop = false;
    #endregion

    #region Initial Delay Once
    [Header("Initial Delay Once - used only before any phase, any iteration")]
    public float InitialDelayOnce = 0;
    /// <summary>
    /// Built from InitialDelayOnce on the first run and reused after that, so a later change to
    /// InitialDelayOnce does not alter a wait that already exists.
    /// </summary>
    private WaitForSeconds _waitInitialDelayOnce;
    /// <summary>
    /// With IsLocal false, each iteration teleports the body back to InitialPosition before its
    /// first phase. In local mode this flag has no effect.
    /// </summary>
    public bool ResetPositionToInitialOnGlobalLoop = false;
    #endregion

    #region RigidbodyReference
    private Rigidbody2D _myRigidbody;

    /// <summary>
    /// Fetched lazily on first use. RequireComponent keeps a Rigidbody2D on the same object.
    /// </summary>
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

    #region Local Axis Settings
    [Header("Local Axis Settings")]
    public bool UseLocalAxis = false;
    public bool UseCurrentLocalAxis = false;
    public Transform TransformReferenceForLocalAxis;
    public Rigidbody2D RigidbodyReferenceForLocalAxis;
    public bool CacheLocalAxisOnEnable = false;
    public Vector3 LocalAxisX = new Vector3(1, 0, 0);
    public Vector3 LocalAxisY = new Vector3(0, 1, 0);

    /// <summary>
    /// Returns the reference transform's live right or up when both UseLocalAxis and
    /// UseCurrentLocalAxis are set. Returns the stored LocalAxisX or LocalAxisY when only
    /// UseLocalAxis is set, and world right or up otherwise. The live case needs
    /// TransformReferenceForLocalAxis assigned, which InitializeLocalAxis ensures.
    /// </summary>
    public Vector3 GetLocalAxis(bool rightAxis)
    {
        if (UseLocalAxis)
        {
            if (UseCurrentLocalAxis)
            {
                return rightAxis ? TransformReferenceForLocalAxis.right : TransformReferenceForLocalAxis.up;
            }
            return rightAxis ? LocalAxisX : LocalAxisY;
        }
        return rightAxis ? Vector3.right : Vector3.up;
    }

    /// <summary>
    /// Falls back to this object's own transform when no reference is assigned.
    /// </summary>
    public void InitializeLocalAxis()
    {
        if (TransformReferenceForLocalAxis == null)
        {
            TransformReferenceForLocalAxis = this.transform;
        }
    }

    /// <summary>
    /// Snapshots the reference's current right and up into LocalAxisX and LocalAxisY. GetLocalAxis
    /// then keeps returning these values after the reference turns, as long as UseCurrentLocalAxis
    /// is off.
    /// </summary>
    public void CacheLocalAxis()
    {
        InitializeLocalAxis();

        LocalAxisX = TransformReferenceForLocalAxis.right;
        LocalAxisY = TransformReferenceForLocalAxis.up;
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
    /// True makes each phase target an offset added to the previous end position; false makes it an
    /// absolute position.
    /// </summary>
    public bool IsLocal = true;
    #endregion

    #region Iterations
    [Header("Iterations - Set <0 for Infinite")]
    public int Iterations = 1;
    #endregion

    #region Position Data
    /// <summary>
    /// Position captured by Cache, in the space of LocalSpaceRigidbodyPosition. ResetExecution
    /// restores it, and global backward passes end on it.
    /// </summary>
    public Vector3 InitialPosition = Vector3.zero;
    [Header("Position Data")]
    public List<PositionPhase> PositionData = new List<PositionPhase>();

    [System.Serializable]
    public class PositionPhase
    {
        /// <summary>
        /// A negative StartDelay or EndDelay, or a Duration at or below zero, is rewritten to 1
        /// when the coroutine starts.
        /// </summary>
        public float StartDelay = 0;
        public float EndDelay = 0;
        /// <summary>
        /// Waits built once from the delays by the coroutine and then kept. A later change to a
        /// delay leaves an existing wait as it was.
        /// </summary>
        [HideInInspector]
        public WaitForSeconds StartWait;
        [HideInInspector]
        public WaitForSeconds EndWait;
        public Vector3 TargetPosition = Vector3.zero;
        public float Duration = 1;
    }
    #endregion

    #region Timings Management

    /// <summary>
    /// Runs in a fixed order: cache the local axis, cache the position, reset to it, then start.
    /// With both cache and reset on, the reset leaves the body where it was and only stops any run
    /// in progress.
    /// </summary>
    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();

        if (CacheLocalAxisOnEnable)
        {
            CacheLocalAxis();
        }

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
    /// Clears the flag so a later StopExecution skips StopCoroutine and treats the component as
    /// idle.
    /// </summary>
    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        IsExecuting = false;
    }

    [ContextMenu("Cache Position")]
    public override void Cache()
    {
        InitialPosition = LocalSpaceRigidbodyPosition;
    }

    [ContextMenu("Reset Position")]
    public override void ResetExecution()
    {
        StopExecution();

        LocalSpaceRigidbodyPosition = InitialPosition;
    }

    [ContextMenu("Start Execution")]
    public override void StartExecution()
    {
        // Stopping first keeps at most one PositionPhasesCoroutine running. The string name here
        // must match the one in StopExecution.
        StopExecution();

        if (PositionData.Count > 0)
        {
            StartCoroutine("PositionPhasesCoroutine");
        }
        else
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
    #endregion

    /// <summary>
    /// Frame of the reference rigidbody: its position and its z rotation in degrees, with unit
    /// scale. RigidbodyReferenceForLocalAxis must be assigned whenever UseCurrentLocalAxis is on.
    /// </summary>
    public Matrix4x4 TransformMatrixByRigidbodyReference()
    {
        return Matrix4x4.TRS(RigidbodyReferenceForLocalAxis.position, Quaternion.Euler(0, 0, RigidbodyReferenceForLocalAxis.rotation), Vector3.one);
    }

    /// <summary>
    /// Reads and writes the body position either in world space or, with UseCurrentLocalAxis,
    /// relative to the reference body's frame. Example: with the reference at (5,0) rotated 90
    /// degrees, a local value of (1,0) is written as world (5,1). The Vector2 position has no z, so
    /// z reads as 0 and is dropped on write.
    /// </summary>
    public Vector3 LocalSpaceRigidbodyPosition
    {
        get
        {
            if (UseCurrentLocalAxis)
            {
                return TransformMatrixByRigidbodyReference().inverse.MultiplyPoint(MyRigidbody.position);
            }
            else
            {
                return MyRigidbody.position;
            }
        }
        set
        {
            if (UseCurrentLocalAxis)
            {
                MyRigidbody.position = TransformMatrixByRigidbodyReference().MultiplyPoint(value);
            }
            else
            {
                MyRigidbody.position = value;
            }
        }
    }


    private IEnumerator PositionPhasesCoroutine()
    {
        IsExecuting = true;

        // This first pass fixes invalid phase values in place, so the correction persists in the
        // list, and builds each phase's cached waits.
        for (int i = 0; i < PositionData.Count; i++)
        {
            PositionPhase p = PositionData[i];

            if (p.Duration <= 0)
            {
                Debug.LogWarning("Duration of " + i + " phase is invalid (<=0), setting to 1 from code!", this.gameObject);
                p.Duration = 1;
            }
            if (p.StartDelay < 0)
            {
                Debug.LogWarning("Start delay of " + i + " phase is invalid (<0), setting to 1 from code!", this.gameObject);
                p.StartDelay = 1;
            }
            if (p.EndDelay < 0)
            {
                Debug.LogWarning("End delay of " + i + " phase is invalid (<0), setting to 1 from code!", this.gameObject);
                p.EndDelay = 1;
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



        // Zero or negative Iterations loops forever. Without Loop, even iterations run the phases
        // first to last and odd ones last to first, so 3 iterations go forward, back, forward.
        // With Loop every iteration runs forward.
        for (int iteration = 0; iteration < Iterations || Iterations <= 0; iteration++)
        {
            bool forward = iteration % 2 == 0 || Loop;

            Vector3 lastEndPosition;
            // Each iteration starts from the body's current position, unless the global reset
            // option snaps it to InitialPosition first.
            if (!IsLocal && ResetPositionToInitialOnGlobalLoop)
            {
                LocalSpaceRigidbodyPosition = InitialPosition;
                lastEndPosition = InitialPosition;
            }
            else
            {
                lastEndPosition = LocalSpaceRigidbodyPosition;
            }

            for (int count = forward ? 0 : PositionData.Count - 1; forward ? count < PositionData.Count : count >= 0; count += forward ? 1 : -1)
            {
                PositionPhase phase = PositionData[count];
                // Backward passes swap the delays, waiting EndDelay before the move and StartDelay
                // after it, so the timeline plays as a mirror of the forward one.
                if (forward && phase.StartDelay > 0)
                {
                    yield return phase.StartWait;
                }
                if (!forward && phase.EndDelay > 0)
                {
                    yield return phase.EndWait;
                }

                var startPosition = lastEndPosition;
                var endPosition = Vector3.zero;
                // Backward in local mode subtracts the phase offset: start (2,0) with target (2,0)
                // returns to (0,0). Backward in global mode heads for the previous phase's target,
                // or InitialPosition for phase 0.
                if (!forward)
                {
                    if (IsLocal)
                    {
                        endPosition = startPosition - phase.TargetPosition;
                    }
                    else
                    {
                        if (count > 0)
                        {
                            endPosition = PositionData[count - 1].TargetPosition;
                        }
                        else
                        {
                            endPosition = InitialPosition;
                        }
                    }
                }
                else
                {
                    // Forward in local mode adds the offset to the start: start (1,1) with target
                    // (2,0) ends at (3,1).
                    endPosition = phase.TargetPosition;
                    if (IsLocal)
                    {
                        endPosition += startPosition;
                    }
                }
                if (phase.Duration > 0)
                {
                    var currentDuration = 0f;
                    // Linear steps, one per physics step. With Duration 1 and fixedDeltaTime 0.02,
                    // x goes 0, 0.02, 0.04 and so on, staying below 1.
                    while (currentDuration < phase.Duration)
                    {
                        var x = currentDuration / phase.Duration;
                        LocalSpaceRigidbodyPosition = startPosition + (endPosition - startPosition) * x;
                        currentDuration += Time.fixedDeltaTime;
                        yield return new WaitForFixedUpdate();
                    }
                }
                // The snap lands exactly on the end position, which the loop stops short of, and
                // that position becomes the start of the next phase.
                LocalSpaceRigidbodyPosition = endPosition;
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
        }

        IsExecuting = false;
    }
}
