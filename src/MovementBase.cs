/*
 * Integrates a 2D rigidbody's velocity by hand on each physics step from four accumulators.
 * Internal velocity and acceleration are fed by AddForce; external velocity and acceleration are
 * fed by AddUnrestrictedForce. Internal motion is capped at the scaled internal speed and is
 * skipped while stopped. External impulses are swept with a circle cast and shortened near
 * obstacles; then the total is capped at MaxSpeed, reduced by drag, filtered by frozen axes and
 * written to the rigidbody. The accumulators are cleared at the end of each step, so a force must
 * be added again on every step to persist.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves an object using steering inputs (inputs that that turn or thrust).
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class MovementBase : MonoBehaviour, IMovement, IPhysicsAffected
{
    public Transform Transform;
    protected Rigidbody2D _rigidbody;

    public float MaxInternalSpeed;
    protected Vector2 _internalVelocity;
    protected Vector2 _internalAcceleration;
    protected Vector2 _externalVelocity;
    protected Vector2 _externalAcceleration;

    public float MaxInternalSpeedScale = 1f;

    public float MaxSpeed;

    public float AccelerationDrag;
    public float DecelerationDrag;

    public Rigidbody2D Rigidbody
    {
        get
        {
            // Fetched on first use. FixedUpdate reads the _rigidbody field directly, so it relies
            // on OnEnable or a subclass having set that field.
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody2D>();
            }

            return _rigidbody;
        }
    }

    public float MaxInternalScaledSpeed
    {
        get
        {
            return MaxInternalSpeed * MaxInternalSpeedScale;
        }
    }

    public float DistanceTravelled { get; protected set; }

    protected Vector2 _lastFrameVelocity;

    protected Vector2 _destination;

    private const float ARRIVAL_TIMEOUT_FACTOR = 3f;

    public bool LinearDrag = true;

    protected bool _isStopped;

    /// <summary>
    /// Must be custom added to child rotation tweens objects
    /// </summary>
    protected List<PhasedTweenRotation> _rotationTweens = new List<PhasedTweenRotation>();

    protected virtual void OnEnable()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        Transform = transform;

        Rigidbody.velocity = Vector2.zero;
        Rigidbody.angularVelocity = 0;
        _lastFrameVelocity = _internalVelocity = _internalAcceleration = _externalAcceleration = _externalVelocity = Vector2.zero;

        GetComponentsInChildren(_rotationTweens);
    }

    protected void AddForce(Vector2 forceVector, ForceMode2D forceMode)
    {
        switch (forceMode)
        {
            case ForceMode2D.Force:
                // Both modes divide by mass: Force accumulates acceleration applied over the step,
                // and Impulse adds velocity at once. Other modes are ignored.
                _internalAcceleration += forceVector / Rigidbody.mass;
                break;

            case ForceMode2D.Impulse:
                _internalVelocity += forceVector / Rigidbody.mass;
                break;
        }
    }

    public void AddUnrestrictedForce(Vector2 forceVector, ForceMode2D forceMode)
    {
        switch (forceMode)
        {
            case ForceMode2D.Force:
                // Same as AddForce, but into the external accumulators, which bypass the internal
                // speed cap and still apply while stopped.
                _externalAcceleration += forceVector / Rigidbody.mass;
                break;

            case ForceMode2D.Impulse:
                _externalVelocity += forceVector / Rigidbody.mass;
                break;
        }
    }

    public virtual void SetLookRotation(Vector2 lookDirection, bool changeVelocityDirection = false)
    {
        if (lookDirection != Vector2.zero)
        {
            Transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(lookDirection.y, lookDirection.x) * Mathf.Rad2Deg);
            if (changeVelocityDirection)
            {
                _lastFrameVelocity = lookDirection.normalized * _lastFrameVelocity.magnitude;
                Rigidbody.velocity = lookDirection.normalized * Rigidbody.velocity.magnitude;
            }
        }
        else if(changeVelocityDirection)
        {
            // A zero direction with changeVelocityDirection stops the body outright.
            _lastFrameVelocity = Rigidbody.velocity = Vector2.zero;
        }
    }

    protected virtual void FixedUpdate()
    {
        // While time is paused nothing is integrated, and the accumulators keep their values until
        // the next running step.
        if (Time.timeScale > 0)
        {
            Vector2 velocity = _rigidbody.velocity;
            // Holds the plain speed, not its square, and is compared with unsquared speed limits.
            float vSqr = velocity.magnitude;

            DistanceTravelled += vSqr * Time.fixedDeltaTime;

            bool isBrakingInternal = false;

            if (!_isStopped)
            {
                float tempMaxSpeed = MaxInternalScaledSpeed;
                if (vSqr > tempMaxSpeed)
                {
                    // Already over the scaled limit: internal thrust is dropped, and the limit
                    // widens to MaxSpeed if external acceleration is present, or else to the
                    // unscaled MaxInternalSpeed.
                    tempMaxSpeed = _externalAcceleration != Vector2.zero ? MaxSpeed : MaxInternalSpeed;
                    _internalAcceleration = Vector2.zero;
                }

                isBrakingInternal = true;

                Vector2 iv = _internalVelocity + (_internalAcceleration * Time.fixedDeltaTime);
                // Internal motion is added to the current velocity; a negative limit disables the
                // cap below.
                Vector2 iv2 = velocity + iv;

                if (tempMaxSpeed >= 0 && iv2.sqrMagnitude > tempMaxSpeed * tempMaxSpeed)
                {
                    // Capping clears isBrakingInternal, which makes the drag step below use
                    // DecelerationDrag.
                    isBrakingInternal = false;
                    velocity = tempMaxSpeed * iv2.normalized;
                }
                else
                {
                    velocity = iv2;
                }
            }

            //External forces apply even if self propulsion has stopped
            if (_externalVelocity != Vector2.zero)
            {
                LayerMask mask = Physics2D.GetLayerCollisionMask(gameObject.layer);
                // The object's own layer is removed, so the sweep ignores objects on that layer.
                mask = mask & ~(1 << gameObject.layer);

                Vector2 trueVelocity = _externalVelocity;

                Vector2 desiredDelta = trueVelocity * Time.fixedDeltaTime;

                bool cachedQueriesHitTriggers = Physics2D.queriesHitTriggers;
                Physics2D.queriesHitTriggers = false;

                RaycastHit2D hit = Physics2D.CircleCast(_rigidbody.position, 1f, desiredDelta.normalized, desiredDelta.magnitude, mask);

                Physics2D.queriesHitTriggers = cachedQueriesHitTriggers;

                DebugUtilities.DrawArrow(_rigidbody.position, desiredDelta.normalized, Color.red, 5, desiredDelta.magnitude, 0.2f, 30f);

                if (hit.collider != null)
                {
                    float offset = (_rigidbody.position - hit.point).magnitude;

                    // Compares squared speeds. With offset 0.5 and a 0.02 s step the hit is
                    // reachable at 25 units/s, so an external speed of 40 is cut to half of that,
                    // 12.5.
                    if (offset / Time.fixedDeltaTime * (offset / Time.fixedDeltaTime) < trueVelocity.sqrMagnitude)
                    {
                        trueVelocity = trueVelocity.normalized * offset / Time.fixedDeltaTime * 0.5f;
                    }
                }

                velocity += trueVelocity;
            }

            //Secondary force (right now collisions) can add to the velocity beyond the move speed
            velocity += _externalAcceleration * Time.fixedDeltaTime;

            // A MaxSpeed of 0 or less means no overall cap.
            if (MaxSpeed > 0 && velocity.sqrMagnitude > (MaxSpeed * MaxSpeed))
            {
                velocity = velocity.normalized * MaxSpeed;
            }

            float drag = 0;
            // Deceleration drag applies when there is no external acceleration and any of these
            // holds: there is no internal acceleration, the velocity was capped, or the velocity
            // does not point along the internal acceleration. Otherwise the body is treated as
            // accelerating.
            if (_externalAcceleration == Vector2.zero && ((_internalAcceleration == Vector2.zero || !isBrakingInternal) || Vector2.Dot(velocity, _internalAcceleration) <= 0))
            {
                drag = DecelerationDrag;
            }
            else
            {
                drag = AccelerationDrag;
            }

            //Reduce forces in effect (at the moment this is whatever the internal speed is)
            if (drag != 0)
            {
                float modifiedValue = 0;
                if (LinearDrag)
                {
                    // Linear drag removes a fixed amount of speed per step, so drag 10 at 0.02 s
                    // removes 0.2. Otherwise the loss grows with the square of the speed.
                    modifiedValue = drag * Time.fixedDeltaTime;
                }
                else
                {
                    modifiedValue = velocity.sqrMagnitude * drag * Time.fixedDeltaTime;
                }

                // If the loss exceeds the current speed, the body stops instead of reversing.
                if (modifiedValue * modifiedValue > velocity.sqrMagnitude)
                {
                    velocity = Vector2.zero;
                }
                else
                {
                    Vector2 deceleration = modifiedValue * -velocity.normalized;
                    velocity += deceleration;
                }
            }
            //Test Constraints
            if ((_rigidbody.constraints & RigidbodyConstraints2D.FreezePositionX) > 0)
            {
                velocity.x = 0f;
            }
            if ((_rigidbody.constraints & RigidbodyConstraints2D.FreezePositionY) > 0)
            {
                velocity.y = 0f;
            }

            _lastFrameVelocity = velocity;
            _rigidbody.velocity = velocity;

            // Reset for the next step; any force not added again is gone.
            _internalVelocity = _internalAcceleration = Vector2.zero;
            _externalAcceleration = _externalVelocity = Vector2.zero;
        }
    }

    public virtual void ManualMove()
    {
        // Kinematic path: advances by the velocity computed in the last FixedUpdate.
        Rigidbody.MovePosition((Vector2)transform.position + (_lastFrameVelocity * Time.fixedDeltaTime));
    }

    public virtual void ManualMove(Vector2 newPosition)
    {
        Rigidbody.MovePosition(newPosition);
    }

    public virtual bool SetDestination(Vector3 destination)
    {
        return SetDestinationRaw(destination);
    }

    protected virtual bool SetDestinationRaw(Vector3 destination)
    {
        _isStopped = false;

        _destination = destination;

        // Passing the direction to the destination with changeVelocityDirection faces the body
        // toward it and turns its existing speed toward it.
        SetLookRotation(destination - Transform.position, true);

        return true;
    }

    public virtual void UpdateRotation(bool update)
    {
        return;
    }

    public virtual bool HasPath()
    {
        return true;
    }

    /// <summary>
    /// Return the Velocity of the object, used by  a couple MovementBase implementations
    /// </summary>
    /// <returns></returns>
    public virtual Vector3 Velocity()
    {
        return _lastFrameVelocity;
    }

    public virtual bool HasArrived()
    {
        // Arrived means within 1 unit, compared by squared distance; z is dropped because
        // _destination is 2D.
        return (_destination - (Vector2)Transform.position).sqrMagnitude <= 1f;
    }

    public virtual void Stop()
    {
        // SetDestinationRaw clears _isStopped, so the flag must be set after this call.
        SetDestinationRaw(Transform.position);
        _isStopped = true;
    }

    #region RotationTweens
    public virtual bool StartTween(int index)
    {
        // Out-of-range indices, including any index when no tweens were found, return false and do
        // nothing.
        if (index >= 0 && index < _rotationTweens.Count)
        {
            _rotationTweens[index].StartExecution();
            return true;
        }
        return false;
    }

    public virtual bool RestartTween(int index)
    {
        if (index >= 0 && index < _rotationTweens.Count)
        {
            _rotationTweens[index].ResetExecution();
            _rotationTweens[index].StartExecution();
            return true;
        }
        return false;
    }

    public virtual bool StopTween(int index)
    {
        if (index >= 0 && index < _rotationTweens.Count)
        {
            _rotationTweens[index].StopExecution();
            return true;
        }
        return false;
    }

    public virtual bool IsTweenRunning(int index)
    {
        if (index >= 0 && index < _rotationTweens.Count)
        {
            return _rotationTweens[index].IsExecuting;
        }
        return false;
    }
    #endregion
}
