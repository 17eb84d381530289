/*
 * Drives an entity's steering on top of MovementBase. Callers set a target movement direction and
 * an optional look direction. Each FixedUpdate turns these into engine acceleration and a clamped
 * rotation, and the base class then integrates velocity. A boost records its start time and, while
 * it lasts, adds a curve-scaled impulse through the unrestricted external path on every physics
 * step. The boost ends after BoostForceTime, or when a circle sweep along the new velocity hits
 * BoostCastMask. OnEnable is overridden empty, so Cache must run before FixedUpdate: here it is
 * the only place that fetches the rigidbody and the owner interface, and OnSetup then clears all
 * velocity state.
 */
using System;
using UnityEngine;

public class EntityMovement : MovementBase, IInterfaceInitializable
{
    private const float THRESHOLD_IGNORE_ANGLE = 0f;

    private bool _isBoosting;
    public bool IsBoosting
    {
        get
        {
            return _isBoosting;
        }
        set
        {
            // Side effects run only when the value actually changes, so setting the same value
            // again does not fire OnBoostingChanged again. While boosting, the representation's
            // collider object is deactivated, and it is reactivated when boosting ends.
            if(value != _isBoosting)
            {
                _isBoosting = value;
                _myInterface.EntityRepresentationController.SetBoostState(_isBoosting);
                _myInterface.EntityRepresentationController.ColliderInstance.gameObject.SetActive(!_isBoosting);
                OnBoostingChanged.Invoke(_isBoosting);
            }
        }
    }

    [Header("Boost")]
    public AnimationCurve BoostForceCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
    public float BoostForceTime = 0.5f;
    public float BoostImpulse;
    public LayerMask BoostCastMask = 0;

    protected Vector2 _boostDirection;
    protected float _lastTimeBoostUsed;

    public bool BoostAvailable = true;

    /// <summary>
    /// Passes in the state the boost changed to (True if it's now boosting, false if it's done boosting).  Applies this immediately resulting in it running on the same frame as the boost
    /// state is changed, instead of like an OnTrue/OnFalse in Behaviors.  Added for Zombie Sniper.
    /// </summary>
    public SafeEvent<bool> OnBoostingChanged = new SafeEvent<bool>();

    [Header("Acceleration")]
    public float EngineAcceleration;

    [Header("Rotation")]
    public bool InstantRotation;
    public bool RotateToMovementWhenNoRotationInput = true;
    public float RotationSpeedScaleWhenNoRotationInput = 1f;
    public float MaxAngularSpeed;
    public float MaxAngularSpeedScale = 1;

    protected Vector2 _targetMovementDirection;
    public Vector2 TargetMovementDirectionRead
    {
        get
        {
            return _targetMovementDirection;
        }
    }

    protected Vector2 _targetLookDirection;
    public Vector2 TargetLookDirectionRead
    {
        get
        {
            return _targetLookDirection;
        }
    }

    private Vector2 _lastKnownMovementDirection;

    public SafeEvent OnEntityBoost = new SafeEvent();
    public SafeEvent OnEntityBoostFailedOnCooldown = new SafeEvent();

    /// <summary>
    /// Overridden empty so the base reset and rigidbody lookup do not run on enable; Cache and
    /// OnSetup do that work instead.
    /// </summary>
    protected override void OnEnable()
    {
    }

    private EntityInterface _myInterface;
    public void Cache(TargetInterface ownerInterface)
    {
        _myInterface = ownerInterface.AsEntityInterface;

        _rigidbody = GetComponent<Rigidbody2D>();
        Transform = transform;

        _rigidbody.centerOfMass = Transform.localPosition;
        GetComponentsInChildren(_rotationTweens);
    }

    //Initialize things that must happen at the Start (like getting the EntityStat)
    public void OnSetup()
    {
        Rigidbody.velocity = Vector2.zero;
        Rigidbody.angularVelocity = 0;
        _lastFrameVelocity = _internalVelocity = _internalAcceleration = _externalAcceleration = _externalVelocity = Vector2.zero;
    }

    //Things that happen when the Entity Starts after its been reset
    public virtual void OnStart()
    {

    }

    //Things that happen when the Entity Stops
    public virtual void OnStop()
    {

    }

    //Things that happen when an entity is held captive in a ClearDebuffState.  See EntityHealth for details.
    public void OnReset()
    {

    }

    public void ResetTargetLookDirection()
    {
        _targetLookDirection = Vector2.zero;
    }

    public float GetLookRotationDifference()
    {
        float rotation = GetCurrentRotation();
        float target = GetCurrentLookAngle();

        // Both angles are wrapped into 0..360 before subtracting, and the difference is not
        // folded, so the result ranges from 0 to 360. For example, rotation -10 becomes 350 and
        // target 10 stays 10, which gives 340 rather than 20.
        rotation = Mathf.Repeat(rotation + 360f, 360f);
        target = Mathf.Repeat(target + 360f, 360f);
        
        return Mathf.Abs(rotation - target);
    }
    public float GetCurrentRotation()
    {
        return Rigidbody.rotation;
    }

    public float GetCurrentLookAngle()
    {
        // With no look input, the facing target falls back to the current target movement
        // direction.
        if (_targetLookDirection == Vector2.zero)
        {
            return _targetMovementDirection.ToAngleDegrees();
        }
        else
        {
            return _targetLookDirection.ToAngleDegrees();
        }
    }

    public void SetTargetMovementDirection(Vector2 direction)
    {
        _targetMovementDirection = direction;
        // A zero direction stays zero, so FixedUpdate reads it as no input. Any other vector
        // becomes unit length, so EngineAcceleration gives full thrust whatever the input's
        // magnitude.
        if (_targetMovementDirection != Vector2.zero)
        {
            _targetMovementDirection.Normalize();
        }
    }

    public void SetTargetLookDirection(Vector2 direction)
    {
        // Clamped rather than normalized: shorter vectors keep their length, and only a zero
        // vector counts as no look input.
        _targetLookDirection = Vector2.ClampMagnitude(direction, 1);
    }

    public override void SetLookRotation(Vector2 lookDirection, bool changeVelocityDirection = false)
    {
        // Only records the target; DoRotation turns the rigidbody gradually later, in FixedUpdate.
        // changeVelocityDirection has no effect here.
        SetTargetLookDirection(lookDirection);
    }

    public void Boost(Vector2 direction)
    {
        // When BoostAvailable is false the call does nothing and raises no event.
        if (BoostAvailable)
        {
            _lastTimeBoostUsed = Time.time;
            _boostDirection = direction;
            IsBoosting = true;
            OnEntityBoost.Invoke();
        }
    }

    protected float _boostForceTimeParameter
    {
        get
        {
            // Fraction of BoostForceTime elapsed since the boost began. With BoostForceTime 0.5, a
            // boost that is 0.25 s old gives 0.5; at 1 or more, FixedUpdate ends the boost.
            return (Time.time - _lastTimeBoostUsed) / BoostForceTime;
        }
    }

    protected override void FixedUpdate()
    {
        // Assigned on every step, replacing any earlier internal acceleration; a zero target
        // direction means no engine thrust.
        _internalAcceleration = _targetMovementDirection * EngineAcceleration;

        if(_targetMovementDirection != Vector2.zero)
        {
            // Remembered so the entity keeps facing its last travel direction after its movement
            // input drops to zero.
            _lastKnownMovementDirection = _targetMovementDirection;
        }

        Vector2 lookDir = _targetLookDirection;
        bool isRotationInput = lookDir != Vector2.zero;
        if(!isRotationInput && RotateToMovementWhenNoRotationInput)
        {
            lookDir = _lastKnownMovementDirection.normalized;
        }

        // Turning toward look input is scaled by MaxInternalSpeedScale; turning toward movement is
        // scaled by RotationSpeedScaleWhenNoRotationInput.
        DoRotation(lookDir, isRotationInput ? MaxInternalSpeedScale : RotationSpeedScaleWhenNoRotationInput);

        if(IsBoosting)
        {
            if (_boostForceTimeParameter < 1)
            {
                // With the default curve the scale starts at 1 and eases to 0 by the end of
                // BoostForceTime, so an impulse is added on every physics step and tapers off. The
                // unrestricted path puts it into the external velocity, which the base class
                // sweeps for obstacles.
                float scale = BoostForceCurve.Evaluate(_boostForceTimeParameter);
                AddUnrestrictedForce(_boostDirection * scale * BoostImpulse, ForceMode2D.Impulse);
            }
            else
            {
                IsBoosting = false;
            }
        }

        base.FixedUpdate();

        if (IsBoosting)
        {
            //Sweep test for collisions.  'We're going too fast' test
            Vector3 delta = Velocity() * Time.fixedDeltaTime;

            float distance = delta.magnitude;
            if(!Mathf.Approximately(distance, 0f))
            {
                delta /= distance;

                // Triggers are excluded from the sweep, and the global setting is restored right
                // after, so other queries keep their setting.
                bool cachedQueriesHitTriggers = Physics2D.queriesHitTriggers;
                Physics2D.queriesHitTriggers = false;

                Debug.DrawRay(_rigidbody.position, delta * distance, Color.blue, Time.fixedDeltaTime);
                RaycastHit2D hit = Physics2D.CircleCast(_rigidbody.position, 0.5f, delta, distance, BoostCastMask);

                Physics2D.queriesHitTriggers = cachedQueriesHitTriggers;

                if (hit.collider != null)
                {
                    // Snaps to the cast's centroid, where the circle of radius 0.5 touched the
                    // hit, and ends the boost there.
                    _rigidbody.position = hit.centroid;
                    IsBoosting = false;
                }
            }
        }
    }

    protected void DoRotation(Vector2 lookDirection, float rotationSpeedScale = 1)
    {
        if(_rigidbody == null)
        {
            Debug.LogWarning("Here", _rigidbody);
        }

        // Cleared on every step so spin from physics never builds up; rotation comes only from the
        // code below.
        _rigidbody.angularVelocity = 0;

        if (lookDirection != Vector2.zero)
        {
            if (InstantRotation)
            {
                _rigidbody.rotation = lookDirection.ToAngleDegrees();
            }
            else
            {
                Vector3 facing = Transform.right;
                // Vector2.Angle is unsigned (0..180), so the sign of the 2D cross product of
                // facing and target picks the turn direction, with positive meaning
                // counterclockwise.
                float crossStep = Vector2.Angle(facing, lookDirection);

                if (Mathf.Abs(crossStep) > 0f)
                {
                    float dir = Mathf.Sign((facing.x * lookDirection.y) - (facing.y * lookDirection.x));
                    crossStep *= dir;

                    float step = (dir * MaxAngularSpeed * rotationSpeedScale * MaxAngularSpeedScale) * Time.fixedDeltaTime;

                    //Clamp the step to the nearest point
                    if (Mathf.Abs(step) > Mathf.Abs(crossStep))
                    {
                        step = crossStep;
                    }

                    _rigidbody.MoveRotation(Transform.rotation.eulerAngles.z + step);
                }
            }
        }
    }

    public override bool SetDestination(Vector3 destination)
    {
        return SetDestinationRaw(destination);
    }

    protected override bool SetDestinationRaw(Vector3 destination)
    {
        _isStopped = false;
        _destination = destination;
        // Unlike the base version, this steers by setting the target movement direction toward the
        // destination, instead of rotating and redirecting the velocity at once.
        Vector2 dir = (Vector2)(destination - Transform.position);
        SetTargetMovementDirection(dir);
        return true;
    }
}
