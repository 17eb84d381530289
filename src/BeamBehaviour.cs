/*
 * Renders a beam by re-simulating a whole bullet flight at fixed intervals and drawing the path
 * with a LineRenderer. Position is a private vector, not the transform, so the transform stays at
 * the beam's origin while each rebuild in LineFrame resets Position there, steps the inherited
 * UpdateState until the lifetime is used up or OnEnd is called, and records points where
 * CheckResolution finds the path moved or turned enough. FixedUpdate triggers a rebuild once
 * UPDATE_TIME has passed, and the beam despawns itself once the time since enable reaches its
 * lifetime. Splits run only on the first rebuild, and damage, forces and knockback are scaled by
 * the rebuild interval or step.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Belvaren.Systems.TriggerEffect;

public class BeamBehaviour : AbstractBullet
{
    /// <summary>
    /// Thresholds for keeping a point; with 4 points per unit a point is kept once the path moved
    /// more than 0.25 units.
    /// </summary>
    [Header("Constants")]
    public int MIN_POINTS_PER_UNIT = 4;
    public float RESOLUTION_ANGLE = 2f;

    /// <summary>
    /// Simulated seconds per UpdateState step while tracing the path.
    /// </summary>
    public float FRAME_TIME_STEP = 0.1f;

    /// <summary>
    /// Fixed-time interval between rebuilds; it also scales forces, homing steering and damage per
    /// rebuild.
    /// </summary>
    public float UPDATE_TIME;
    /// <summary>
    /// When set, a rebuild advances the whole lifetime in a single UpdateState call instead of
    /// stepping.
    /// </summary>
    public bool SINGLE_FRAME_SIMULATED;

    [Header("Beam properties")]
    public Transform EndEffect;

    public bool IsAffectedByGravity;
    public bool IsTilingBeam = true;

    public WeaponPropertySingle WidthOverLifetime;

    /// <summary>
    /// Per-renderer material taken in Awake, edited every frame and destroyed in OnDestroy.
    /// </summary>
    private Material _material;

    public LineRenderer Renderer;
    public float UvOffsetSpeed;
    public float TilePerWorldUnit;

    /// <summary>
    /// Tip of the simulated path during a rebuild, kept apart from the transform.
    /// </summary>
    private Vector2 _currentPosition;

    private float _startTime;
    private float _lastUpdateTime;

    /// <summary>
    /// Set by OnEnd and read by the stepping loop to stop early; cleared at the end of each
    /// rebuild.
    /// </summary>
    private bool _endThisFrame;

    /// <summary>
    /// True until the first rebuild after enable finishes; it gates splits.
    /// </summary>
    private bool _firstFrame = true;

    /// <summary>
    /// Last point written to _linePoints; CheckResolution measures headings from it.
    /// </summary>
    private Vector2 _lastDrawnPosition;
    private List<Vector3> _linePoints = new List<Vector3>();
    /// <summary>
    /// Reused buffer for SetPositions, resized only when the point count changes.
    /// </summary>
    private Vector3[] _linePointsArray = new Vector3[0];

    private Transform _currentHomingTarget;

    protected override bool CanModifySpeed()
    {
        return false;
    }

    /// <summary>
    /// Tiles the texture by beam length, e.g. TilePerWorldUnit 2 and 5 units from origin to tip
    /// give an x scale of 10, then scrolls it by UvOffsetSpeed per second.
    /// </summary>
    private void Update()
    {
        if (IsTilingBeam)
        {
            _material.mainTextureScale = new Vector2(TilePerWorldUnit * (Position - (Vector2)_myTransform.position).magnitude, _material.mainTextureScale.y);
        }

        _material.mainTextureOffset += new Vector2(Time.deltaTime * UvOffsetSpeed, 0);
    }
    /// <summary>
    /// Reading Renderer.material gives this renderer its own material copy, so texture edits affect
    /// only this beam.
    /// </summary>
    private void Awake()
    {
        _material = Renderer.material;
    }
    /// <summary>
    /// That copied material is not freed with the object, so it is destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        if (_material != null)
        {
            UnityEngine.Object.Destroy(_material);
            _material = null;
        }
    }

    public override Vector2 Position
    {
        get
        {
            return _currentPosition;
        }
        set
        {
            _currentPosition = value;
        }
    }

    /// <summary>
    /// Forces are ignored unless IsAffectedByGravity; Force mode is scaled by UPDATE_TIME, Impulse
    /// is added directly, other modes do nothing.
    /// </summary>
    public override void AddUnrestrictedForce(Vector2 forceVector, ForceMode2D mode)
    {
        if (IsAffectedByGravity)
        {
            switch (mode)
            {
                case ForceMode2D.Force:
                    _currentVelocity += forceVector * 2 * UPDATE_TIME;
                    break;
                case ForceMode2D.Impulse:
                    _currentVelocity += forceVector * 2;
                    break;
            }
        }
    }

    /// <summary>
    /// Places the tip at the origin and runs FixedUpdate at once, which rebuilds the line if
    /// UPDATE_TIME has passed since the last rebuild.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();

        Position = _myTransform.position;
        FixedUpdate();
    }

    /// <summary>
    /// Fraction of lifetime elapsed since enable, e.g. 0.5 s into a 2 s lifetime gives 0.25; 1 or
    /// more ends the beam in LineFrame.
    /// </summary>
    public float BeamLifetimeFactor
    {
        get
        {
            return (Time.time - _startTime) / Stats.GetLifetime();
        }
    }
    /// <summary>
    /// Every rebuild replays the same flight, so split handling reaches the base only during the
    /// first rebuild after enable.
    /// </summary>
    protected override void HandleLifetimeSplits()
    {
        if (_firstFrame)
        {
            base.HandleLifetimeSplits();
        }
    }
    protected override void HandleSplits(BulletEventType eventType)
    {
        if (_firstFrame)
        {
            base.HandleSplits(eventType);
        }
    }
    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
    }
    /// <summary>
    /// Restarts the lifetime clock and the first-rebuild flag for each pooled reuse.
    /// </summary>
    protected override void OnEachEnable()
    {
        base.OnEachEnable();

        _firstFrame = true;
        _startTime = Time.fixedTime;
    }
    /// <summary>
    /// Drops the target and clears the drawn line so a reused beam starts empty.
    /// </summary>
    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        _currentHomingTarget = null;
        Renderer.numPositions = 0;
    }

    protected override void OnEnd()
    {
        base.OnEnd();

        _endThisFrame = true;
    }

    /// <summary>
    /// Spreads damage over rebuilds: a base of 10 with UPDATE_TIME 0.1 and lifetime 2 gives 0.5.
    /// </summary>
    protected override float DamageForThisFrame
    {
        get
        {
            return base.DamageForThisFrame * UPDATE_TIME / Stats.GetLifetime();
        }
    }

    void FixedUpdate()
    {
        // Rebuilds on the first fixed step after more than UPDATE_TIME has passed.
        if (Time.fixedTime - _lastUpdateTime > UPDATE_TIME)
        {
            LineFrame();
            _lastUpdateTime = Time.fixedTime;
        }
    }

    public void LineFrame()
    {
        // Lifetime over: modifiers get PreDespawn, hit and bounce flags are cleared, and the beam
        // returns to its pool without drawing.
        if (BeamLifetimeFactor >= 1)
        {
            for (int i = 0; i < VisualModifiers.Count; i++)
            {
                VisualModifiers[i].PreDespawn();
            }
            
            DidUseHitReceive = false;
            DidUseBounceReceive = false;

            MyPool.Despawn(this);
            return;
        }

        // Both reference points start at the origin; forelast then tracks the point before the
        // last one kept.
        Vector2 forelastDrawnPosition = _lastDrawnPosition = _myTransform.position;

        _linePoints.Clear();

        // Step size for the stepping loop; it is only ever lowered, to the time left.
        float frameTimeSum = FRAME_TIME_STEP;
        // OnCustomReset is called before each replay, then the path restarts from the origin.
        OnCustomReset();
        Position = _myTransform.position;
        _linePoints.Add(Position);
        if (SINGLE_FRAME_SIMULATED)
        {
            // One UpdateState call of the lifetime plus 0.05 s replaces the stepping loop.
            UpdateState(Stats.GetLifetime() + 0.05f);
            if (CheckResolution(Position, forelastDrawnPosition))
            {
                // Fills the run with calculatedSteps - 1 extra points, calculatedSteps being its
                // length rounded to whole units: a 3.4-unit run gives 3 and adds two, each lerped
                // from the previous point toward the tip, then the tip itself.
                var direction = _lastDrawnPosition - Position;
                int calculatedSteps = Mathf.RoundToInt(direction.magnitude);
                for (float i = 1; i < calculatedSteps; i++)
                {
                    _lastDrawnPosition = Vector2.Lerp(_lastDrawnPosition, Position, i / calculatedSteps);
                    _linePoints.Add(_lastDrawnPosition);
                    forelastDrawnPosition = _lastDrawnPosition;
                }
                _linePoints.Add(Position);
                _lastDrawnPosition = Position;
            }
            else
            {
                // Too close and too straight: the last point is moved to the tip instead of adding
                // one.
                _linePoints[_linePoints.Count - 1] = _lastDrawnPosition = Position;
            }
        }
        else
        {
            float currentLifetimeFactor = 0;
            while (currentLifetimeFactor < 1)
            {
                // A kept point shifts the reference pair forward; a rejected one moves the last
                // point to the current tip, so the line always ends at the tip.
                if (CheckResolution(Position, forelastDrawnPosition))
                {
                    forelastDrawnPosition = _lastDrawnPosition;
                    _linePoints.Add(Position);
                    _lastDrawnPosition = Position;
                }
                else
                {
                    _linePoints[_linePoints.Count - 1] = _lastDrawnPosition = Position;
                }

                if (_endThisFrame)
                {
                    break;
                }
                // The step is clamped to the lifetime left, e.g. a 0.1 s step with 0.04 s left
                // becomes 0.04.
                currentLifetimeFactor = CurrentLifetimeFactor;
                frameTimeSum = Mathf.Min(frameTimeSum, Stats.GetLifetime() - _currentLifetime);
                UpdateState(frameTimeSum);
            }
        }

        if (EndEffect)
        {
            EndEffect.position = _linePoints[_linePoints.Count - 1];
        }

        Renderer.widthMultiplier = WidthOverLifetime.Evaluate(BeamLifetimeFactor);

        // SetPositions takes an array, so the list is copied into the cached one; resizing only on
        // a count change avoids a new array each rebuild.
        int newNumPositions = _linePoints.Count;
        Renderer.numPositions = newNumPositions;
        if (_linePointsArray.Length != newNumPositions)
        {
            Array.Resize(ref _linePointsArray, newNumPositions);
        }
        for (int i = 0; i < newNumPositions; i++)
        {
            _linePointsArray[i] = _linePoints[i];
        }
        Renderer.SetPositions(_linePointsArray);
        // Resets per-rebuild flags; from here on splits are blocked until the next enable.
        _endThisFrame = false;

        _firstFrame = false;
    }

    /// <summary>
    /// True when pos is more than 1/MIN_POINTS_PER_UNIT from forelastPosition (compared squared,
    /// 1/16 for 4), or when the heading from the last drawn point to pos differs from the heading
    /// from forelastPosition to pos by more than RESOLUTION_ANGLE degrees.
    /// </summary>
    protected bool CheckResolution(Vector2 pos, Vector2 forelastPosition)
    {
        var direction = pos - _lastDrawnPosition;

        var diff = pos - forelastPosition;
        if (diff.sqrMagnitude > 1f / MIN_POINTS_PER_UNIT / MIN_POINTS_PER_UNIT)
        {
            return true;
        }

        return Mathf.Abs(Vector2Extension.ToAngleDegrees(direction) - Vector2Extension.ToAngleDegrees(diff)) > RESOLUTION_ANGLE;
    }

    /// <summary>
    /// Same target search as ProjectileBehaviour but with no refresh delay, and steering scaled by
    /// UPDATE_TIME.
    /// </summary>
    protected override void HandleHoming()
    {
        if (_currentHomingTarget && !_currentHomingTarget.gameObject.activeInHierarchy)
        {
            _currentHomingTarget = null;
        }
        var stats = Stats.GetHomingDefinition();

        // Searches when there is no live target, or on every call when targets can be lost; a
        // TargetMask of 0 falls back to DamageMask.
        if (_currentHomingTarget == null || !_currentHomingTarget.gameObject.activeInHierarchy || Data.HomingData.CanLoseTargets)
        {
            var mask = Data.HomingData.TargetMask;
            if (mask.value == 0)
            {
                mask = Data.DamageMask;
            }
            var maxRange = stats.Range.Evaluate(CurrentLifetimeFactor);
            if (maxRange <= 0)
            {
                Debug.LogWarning("Homing with a radius of 0! This is probably not right.", this);
                return;
            }
            Transform target = null;

            // OverlapCircle yields one collider in range; it is not chosen by distance here.
            Collider2D collider2d = Physics2D.OverlapCircle(Position, maxRange, mask);
            if (collider2d != null)
            {
                var targetTransform = collider2d.transform;
                Vector2 direction = (Vector2)targetTransform.position - Position;
                float distance = direction.magnitude;
                
                var raycast = Physics2D.Raycast(Position, direction, distance, Data.CollisionMask);
                // The candidate passes when the visibility check is off, the raycast hits nothing,
                // or it hits the candidate's own collider or rigidbody.
                bool noInBetweenThings = !Data.HomingData.CastCheckVisibility || raycast.collider == null || raycast.collider == collider2d || (raycast.rigidbody != null && raycast.rigidbody == collider2d.attachedRigidbody);
                if (noInBetweenThings)
                {
                    // With IgnoreInvulnerable, a candidate needs a DestroyableStatEntity above it
                    // that is not invulnerable; one without that component is skipped.
                    if (stats.IgnoreInvulnerable)
                    {
                        var destroyable = collider2d.GetComponentInParent<StatSystem.DestroyableStatEntity>();
                        if (destroyable != null && !destroyable.IsInvulnerable)
                        {
                            target = targetTransform;
                        }
                    }
                    else
                    {
                        target = targetTransform;
                    }
                }
            }

            if (target != null)
            {
                // Acquire events fire only on a change of target; lost events only when targets
                // can be lost and one was held.
                if (_currentHomingTarget != target)
                {
                    var list = Data.HomingData.OnTargetAquired;
                    if (list != null)
                    {
                        ListExtension.TriggerAll(list, target.gameObject);
                    }

                    for (int i = 0; i < VisualModifiers.Count; i++)
                    {
                        VisualModifiers[i].HomingTargetFound(target);
                    }
                }
            }
            else
            {
                if (Data.HomingData.CanLoseTargets)
                {
                    if (_currentHomingTarget != null)
                    {
                        var list = Data.HomingData.OnTargetLost;
                        if (list != null)
                        {
                            ListExtension.TriggerAll(list, _currentHomingTarget.gameObject);
                        }

                        for (int i = 0; i < VisualModifiers.Count; i++)
                        {
                            VisualModifiers[i].HomingTargetLost();
                        }
                    }
                }
            }
            _currentHomingTarget = target;
        }
        if (_currentHomingTarget != null)
        {
            var acceleration = stats.Acceleration.Evaluate(CurrentLifetimeFactor);
            var direction = (Vector2)_currentHomingTarget.position - Position;
            var targetDistance = direction.magnitude;
            // Adds UPDATE_TIME * acceleration * _currentSpeed along the unit direction to the
            // target; a positive range factor drops out in the normalization.
            Velocity += UPDATE_TIME * acceleration * (direction / targetDistance * stats.Range.Evaluate(CurrentLifetimeFactor)).normalized * _currentSpeed;
        }
    }

    /// <summary>
    /// Impulses scale velocity by FRAME_TIME_STEP * lifetime; the owner is pushed against the
    /// beam's velocity, the target along it.
    /// </summary>
    protected override void OnOwnerKnockback()
    {
        _owner.MovementBase.AddUnrestrictedForce(-_currentVelocity * Stats.OwnerKnockback * FRAME_TIME_STEP * Stats.GetLifetime(), ForceMode2D.Impulse);
    }
    protected override void OnTargetKnockback(IPhysicsAffected phys)
    {
        phys.AddUnrestrictedForce(_currentVelocity * Stats.TargetKnockback * FRAME_TIME_STEP * Stats.GetLifetime(), ForceMode2D.Impulse);
    }
}
