/*
 * Adds path following and steering to EntityMovement. SetDestination throttles requests by
 * distance and time and asks PathfindingGridManager for a path; OnPathRecieved claims the returned
 * ABPath, and each FixedUpdate HandlePathfinding feeds its waypoints one by one to the base
 * destination. Steering then bends the target direction for the base movement step, and the
 * unsteered direction is restored afterwards. Each replaced or dropped path is released, pairing
 * with the Claim in OnPathRecieved.
 */
using UnityEngine;

public class EnemyMovement : EntityMovement
{
    [Header("Pathfinding")]
    public float RecalculateTimeout = 0.5f;
    public float RecalculateDistance = 1;
    /// <summary>
    /// Time of the last accepted path request, compared against RecalculateTimeout.
    /// </summary>
    public float _lastRecalculateTime;

    public SteeringDefinition Steering;
    public float SteeringImpact = 0.5f;
    [Range(0, 1)]
    public float SteeringInterpolationFactor = 1;
    const float STEERING_RECALCULATE_TIME = 0.1f;
    private float _lastSteeringTime;
    private Vector2 _lastSteering;

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;

        if (Transform != null)
        {
            Gizmos.DrawLine(Transform.position, _destination);
        }

        GizmoUtilities.DrawCircle(_destination, 1, Color.red);

        if (_currentPath != null)
        {
            for (int i = 1; i < _currentPath.vectorPath.Count; i++)
            {
                Gizmos.DrawLine(_currentPath.vectorPath[i - 1], _currentPath.vectorPath[i]);
            }
        }
    }

    #region Monobehaviour methods

    protected override void OnEnable()
    {
        base.OnEnable();
        _lastSteeringTime = Random.Range(0, 1f);
    }

    protected override void FixedUpdate()
    {
        HandlePathfinding();

        // Saved so the steered direction lasts only for this step; restoring it below keeps
        // steering from compounding across frames.
        Vector2 currentMovement = _targetMovementDirection;

        if (Steering != null)
        {
            _targetMovementDirection = SteerDirection(_targetMovementDirection);
        }

        // A nonzero direction after steering clears the stopped flag before the base step.
        if (_isStopped && _targetMovementDirection != Vector2.zero)
        {
            _isStopped = false;
        }

        base.FixedUpdate();

        _targetMovementDirection = currentMovement;
    }

    #endregion Monobehaviour methods

    private Vector2 SteerDirection(Vector2 direction)
    {
        // Steering is recomputed at most every 0.1 s and blended with the previous value: with
        // SteeringInterpolationFactor 1 the new cast, scaled by SteeringImpact, replaces it
        // outright, and with 0.5 it moves halfway.
        if (Time.time - _lastSteeringTime > STEERING_RECALCULATE_TIME)
        {
            _lastSteering = Vector2.Lerp(_lastSteering, Steering.CalculateCast(Rigidbody, direction, STEERING_RECALCULATE_TIME) * SteeringImpact, SteeringInterpolationFactor);
            _lastSteeringTime = Time.time;
        }

        // The sum is clamped to length 1, e.g. direction (1,0) plus steering (0,0.5) gives about
        // (0.89,0.45).
        return Vector2.ClampMagnitude(direction + _lastSteering, 1);
    }

    #region Position monitoring

    private void HandlePathfinding()
    {
        if (_currentPath != null)
        {
            // Index -1 marks a fresh path, so the first step moves to waypoint 0; after that the
            // index advances only when the base movement reports arrival at the current waypoint.
            if (_currentPathIndex < 0 || HasBaseArrived())
            {
                _currentPathIndex++;
            }

            if (_currentPathIndex < _currentPath.vectorPath.Count)
            {
                SetBaseDestination(_currentPath.vectorPath[_currentPathIndex]);
            }
            else
            {
                // Past the last waypoint, Stop releases the path and resets the index, so
                // HasArrived can report true once the base agrees.
                Stop();
            }
        }
    }

    #region Set destination

    private bool SetBaseDestination(Vector3 destination)
    {
        return base.SetDestination(destination);
    }

    public override bool SetDestination(Vector3 destination)
    {
        // New destinations are refused while a request is pending.
        if (_waitingForPath)
            return false;

        float newDestinationSqrMagnitude = ((Vector2)destination - Rigidbody.position).sqrMagnitude;

        // Targets closer than RecalculateDistance (1 unit by default) are refused, and so is
        // anything farther than 50 units, since 2500 is 50 squared.
        if (newDestinationSqrMagnitude < RecalculateDistance * RecalculateDistance)
            return false;

        if (newDestinationSqrMagnitude > 2500)
            return false;

        // A new request is made only when the target moved more than RecalculateDistance from the
        // last requested destination, or RecalculateTimeout has elapsed.
        if (((Vector2)destination - _pathDestination).sqrMagnitude > RecalculateDistance * RecalculateDistance ||
                Time.time - _lastRecalculateTime > RecalculateTimeout)
        {
            _pathDestination = destination;
            // If the request is refused, the current path stays in use, yet the method still
            // returns true and _pathDestination already holds the new target for the distance test
            // above.
            if (PathfindingGridManager.CalculateABPath(Rigidbody.position, destination, OnPathRecieved))
            {
                if (_currentPath != null)
                {
                    _currentPath.Release(this);
                    _currentPath = null;
                }

                _currentPathIndex = -1;
                _lastRecalculateTime = Time.time;
                _waitingForPath = true;
            }
            return true;
        }
        return false;
    }

    #endregion Set destination

    public override void Stop()
    {
        base.Stop();
        if (_currentPath != null)
        {
            _currentPath.Release(this);
            _currentPath = null;
        }
        _currentPathIndex = -1;
    }

    private void OnPathRecieved(Pathfinding.Path p)
    {
        // A result that is not an ABPath only clears the waiting flag and leaves the current path
        // in place.
        Pathfinding.ABPath path = p as Pathfinding.ABPath;
        _waitingForPath = false;
        if (path != null)
        {
            if (_currentPath != null)
            {
                _currentPath.Release(this);
            }
            _currentPath = path;
            _currentPath.Claim(this);
            PathfindingGridManager.Modify(_currentPath);
        }
    }

    private bool HasBaseArrived()
    {
        return base.HasArrived();
    }

    public override bool HasArrived()
    {
        // Arrived only when no path is pending or being followed and the base reports arrival.
        return !_waitingForPath && _currentPath == null && base.HasArrived();
    }

    #endregion Position monitoring

    #region Pathfinding

	private Pathfinding.ABPath _currentPath;
	private bool _waitingForPath;
	// The destination of the last path request; _destination holds the current waypoint.
	private Vector2 _pathDestination;
	private int _currentPathIndex = -1;

	#endregion Pathfinding
}
