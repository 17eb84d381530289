/*
 * Draws a two-point LineRenderer beam from this object along _myRight, stopping at the nearest
 * accepted circle-cast hit or at MaximumBeamLength, and damages entities under the drawn length on
 * a fixed interval. Setup records the offset from an owner so AdjustTransform can keep the beam
 * attached each physics step. OnSpawned resets the line, optionally loads shared layer masks, and
 * starts the DamageTick and BeamSpread coroutines; OnDespawnDisable stops them.
 * RaycastForNewTarget writes _currentBeamLength, which DamageTick reads to size its overlap box.
 * Both methods call SetCollisionState, which raises OnCollisionStateChanged only when the state
 * actually changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvaren.Data.LM;
using UnityEngine;

/// <summary>
/// A beam class which when instantiated will create and interpolate a line renderered beam around either to max distance or the
/// first Collider within maxdistance.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class Beam : Belvaren.Systems.TriggerEffect.AbstractTrigger, IDamageCarrier, ILayerMaskContainer
{
    /// <summary>
    /// Chosen by DamageTick from its overlap results; RaycastForNewTarget only ever sets
    /// NotColliding, and only when the cast finds nothing.
    /// </summary>
    public enum BeamCollisionState
    {
        CollidingWithDamageable,
        CollidingWithNonDamageable,
        NotColliding
    }
    
    /// <summary>
    /// Returns SourcePosition, which is set on spawn and again on every FixedUpdate to this
    /// transform's position.
    /// </summary>
    public Vector2 Position
    {
        get { return SourcePosition;  }
    }

    [HideInInspector] public Vector2 SourcePosition;
    [HideInInspector] public Vector2 TargetPosition;

    [Header("Layer Mask")]
    public bool UseCommonLayerMask;
    
    #region Damage Props
    [Header("Damage Properties")]
    public LayerMaskMessageId DamageCommonLayerMaskID;

    /// <summary>
    /// All layers by default; OnSpawned overwrites it when UseCommonLayerMask is set.
    /// </summary>
    public LayerMask DamageMask = (LayerMask)~0;
    /// <summary>
    /// True damages every entity inside on each tick. False damages an entity only on the tick it
    /// enters, and again only after it has been absent for at least one tick.
    /// </summary>
    public bool DoStayDamage;
    public float BaseDamagePerTick = 1f;
    public float TickInterval = 0.5f;
    
    /// <summary>
    /// Entities continuously inside the beam; created in OnSpawned only when DoStayDamage is false.
    /// </summary>
    private HashSet<EntityInterface> _entitiesInside;
    private float _weaponDamageModifier = 1f;
    
    /// <summary>
    /// BaseDamagePerTick 1 with a modifier of 1.5 removes 1.5 health per tick.
    /// </summary>
    public float DamagePerTick
    {
        get { return BaseDamagePerTick * WeaponDamageModifier; }
    }
    
    public float WeaponDamageModifier
    {
        get
        {
            return _weaponDamageModifier;
        }
        set
        {
            _weaponDamageModifier = value;
        }
    }
    #endregion
    
    #region Physics Props
    [Header("Physics")]
    public LayerMaskMessageId CastCommonLayerMaskID;
    /// <summary>
    /// Every layer except layer 2, Unity's built-in Ignore Raycast layer; SetLayerMask replaces it.
    /// </summary>
    public LayerMask CastLayerMask = (LayerMask)~(1<<2);
    [Header("Beam Properties")]
    public bool IsCollidable = true;
    /// <summary>
    /// When true, the cast passes through hits on DamageMask layers whose parent entity has a
    /// DestroyableStatEntity, so only other hits stop the beam.
    /// </summary>
    public bool StopOnlyOnNonDamageable;
    #endregion
    
    #region Beam Size Props
    [Header("Beam Size")]
    public bool IsInstant = true;
    public float MaximumBeamLength = 10f;
    public float BeamGrowSpeed = 5f;
    /// <summary>
    /// Radius of the stopping circle cast; the damage box is twice this value wide.
    /// </summary>
    public float CircleCastRadius = 0.5f;
    private float _currentBeamLength;
    #endregion
    
    #region Beam Tiling Props
    [Header("Beam Tiling")]
    public bool IsTilingBeam = true;
    /// <summary>
    /// Texture x scale per world unit of beam: 0.2 on a 10-unit beam gives a scale of 2.
    /// </summary>
    public float TilePerWorldUnit = 0.2f;
    public float UvOffsetSpeed = 0.5f;
    #endregion

    #region Beam Spread Props
    [Header("Beam Spread")]
    public bool UseBeamSpread = false;
    public float BeamSpreadTime = 0.25f;
    public AnimationCurve BeamSpreadCurve;
    public float BeamSpreadAmplitude = 1f;
    #endregion

    public Transform TipObject;

    #region State Management
    [Header("Collision State")]
    public BeamCollisionState CollisionState = BeamCollisionState.NotColliding;
    
    /// <summary>
    /// Invoked with the old state first, then the new one.
    /// </summary>
    public SafeEvent<BeamCollisionState, BeamCollisionState> OnCollisionStateChanged = new SafeEvent<BeamCollisionState, BeamCollisionState>();

    public SafeEvent OnSetupComplete = new SafeEvent();
    #endregion
    
    #region Editor
    /// <summary>
    /// World direction of the beam, used by both casts; it keeps its initial value unless an owner
    /// transform drives it in AdjustTransform.
    /// </summary>
    private Vector3 _myRight = Vector3.right;
    /// <summary>
    /// Size of both non-alloc buffers, so each query reports at most 10 colliders and drops the
    /// rest.
    /// </summary>
    private const int MAX_BEAM_TARGETS = 10;
    
    private readonly Vector3[] _lineRendererPositions = new Vector3[2];

    private Collider2D[] _preAllocatedColliderArray;
    private RaycastHit2D[] _preAllocatedRaycastHitArray;

    /// <summary>
    /// Extends the damage box past the beam tip, so an entity the beam stops against is still
    /// inside it.
    /// </summary>
    public float DamageCastPenetrationDistance = 0.5f;
    
    private LineRenderer _lineRenderer;
    /// <summary>
    /// Length the beam may reach this step: MaximumBeamLength, reduced to the nearest accepted hit.
    /// </summary>
    private float _allowedMagnitude;
    public Transform OverrideOwnerTransform;

    /// <summary>
    /// Distance from the owner captured in Setup and reapplied along the owner's facing.
    /// </summary>
    private float _positionOffset;
    private Quaternion _rotationOffset;
    private Transform _myTransform;

    /// <summary>
    /// Instance material taken from the LineRenderer in Awake and destroyed in OnDestroy.
    /// </summary>
    private Material _material;
    
    private void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawArrow(transform.position, _myRight, Color.blue, 2f, 0.2f);
    }
    #endregion
    
    #region Owner Props

    [HideInInspector] public TargetInterface Owner { get; set; }

    /// <summary>
    /// The override transform takes precedence over Owner; null when neither is set.
    /// </summary>
    private Transform OwnerTransform
    {
        get
        {
            if (OverrideOwnerTransform != null)
            {
                return OverrideOwnerTransform;
            }
            else if (Owner != null)
            {
                return Owner.ObjectTransform;
            }

            return null;
        }
    }
    private Quaternion OwnerRotation
    {
        get { return OverrideOwnerTransform ? OverrideOwnerTransform.rotation : Owner != null ? Owner.ObjectTransform.rotation : Quaternion.identity; }
    }
    /// <summary>
    /// Unlike OwnerRotation, these properties do not fall back when Owner is null; both callers
    /// check OwnerTransform first.
    /// </summary>
    private Vector3 OwnerPosition
    {
        get { return OverrideOwnerTransform ? OverrideOwnerTransform.position : Owner.Position; }
    }
    private Vector3 OwnerFacing
    {
        get { return OverrideOwnerTransform ? OverrideOwnerTransform.right : Owner.Facing; }
    }
    #endregion
    
    #region Manager Access
    /// <summary>
    /// Raises OnCollisionStateChanged only when the state differs, so repeated calls with the same
    /// state are silent.
    /// </summary>
    public void SetCollisionState(BeamCollisionState newCollisionState)
    {
        if (newCollisionState != CollisionState)
        {
            BeamCollisionState oldCollisionState = CollisionState;
            CollisionState = newCollisionState;
            OnCollisionStateChanged.Invoke(oldCollisionState, CollisionState);
        }
    }

    public void SetDamageModifier(float damageModifier)
    {
        WeaponDamageModifier = damageModifier;
    }
    #endregion
    
    /// <summary>
    /// The beam starts to track the owner and attach itself to a moving owner from the start
    /// </summary>
    public void Setup(TargetInterface owner, IDamageCarrier parent)
    {
        // Needs _myTransform from Awake. The rotation offset is the beam's z angle minus the
        // owner's facing angle: a beam at 90 degrees with an owner facing 0 keeps a 90-degree
        // offset.
        Owner = owner;

        if (OwnerTransform) {
            _positionOffset = (_myTransform.position - OwnerPosition).magnitude;
            _rotationOffset = Quaternion.Euler(0,0,_myTransform.rotation.eulerAngles.z - Vector2Extension.ToAngleDegrees(OwnerFacing));
        } else {
            _positionOffset = 0f;
            _rotationOffset = Quaternion.identity;
        }
        
        OnSetupComplete.Invoke();
    }
    
    private void OnSpawned()
    {
        // The inside-set is only needed in enter-only damage mode.
        if (!DoStayDamage)
        {
            _entitiesInside = new HashSet<EntityInterface>();
        }

        SourcePosition = _myTransform.position;

        ClearLineRenderer();

        // The cast mask is set through this object's container interface, while the damage mask is
        // read directly from the manager.
        if (UseCommonLayerMask)
        {
            CommonLayerMaskDataManager.Instance.SetLayerMaskForContainer(this, (string)CastCommonLayerMaskID);
            DamageMask = CommonLayerMaskDataManager.Instance.GetLayerMaskForID((string)DamageCommonLayerMaskID);   
        }

        // Started by name so StopCoroutine("DamageTick") in OnDespawnDisable can stop it.
        StartCoroutine("DamageTick");

        if (UseBeamSpread)
        {
            StartCoroutine("BeamSpread");
        }
    }
    /// <summary>
    /// Maps elapsed time onto the curve's 0 to 1 range: with BeamSpreadTime 0.25, t of 0.1 samples
    /// the curve at 0.4.
    /// </summary>
    private IEnumerator BeamSpread()
    {
        var t = 0f;

        while (t < BeamSpreadTime)
        {
            _lineRenderer.widthMultiplier = BeamSpreadCurve.Evaluate(t / BeamSpreadTime) * BeamSpreadAmplitude;

            t += Time.deltaTime;
            yield return null;
        }

        // Sets the final width from the curve end, because the last frame's t usually stops short
        // of or past 1.
        _lineRenderer.widthMultiplier = BeamSpreadCurve.Evaluate(1f) * BeamSpreadAmplitude;
    }
    #region Component Life Cycle

    private void Awake()
    {
        if (_lineRenderer == null)
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }

        // Cached so the same instance can be edited for tiling and scrolling, and destroyed later.
        _material = _lineRenderer.material;
        _myTransform = transform;
        _preAllocatedColliderArray = new Collider2D[MAX_BEAM_TARGETS];
        _preAllocatedRaycastHitArray = new RaycastHit2D[MAX_BEAM_TARGETS];
    }

    protected override void OnDestroy()
    {
        if (_material != null)
        {
            Destroy(_material);
            _material = null;
        }

        base.OnDestroy();
    }

    /// <summary>
    /// Moves the beam with its owner before casting, so the cast starts from the current position.
    /// </summary>
    private void FixedUpdate()
    {
        AdjustTransform();

        RaycastForNewTarget();
    }

    private void AdjustTransform()
    {
        if (OwnerTransform)
        {
            // With an offset of 1 and owner facing (1,0), the beam sits one unit ahead of the
            // owner.
            _myTransform.position = OwnerPosition + _positionOffset * OwnerFacing;
            _myRight = _rotationOffset * OwnerFacing;
            _myTransform.rotation = _rotationOffset * OwnerRotation;
        }
    }

    /// <summary>
    /// Resets the width to the curve start so the next spawn spreads from the beginning.
    /// </summary>
    protected override void OnDespawnDisable()
    {
        base.OnDespawnDisable();
        ClearLineRenderer();
        StopCoroutine("DamageTick");

        if (UseBeamSpread)
        {
            StopCoroutine("BeamSpread");
            _lineRenderer.widthMultiplier = BeamSpreadCurve.Evaluate(0f) * BeamSpreadAmplitude;
        }
    }
    #endregion
    
    private void OnDrawGizmos()
    {
    }
    
    /// <summary>
    /// Collapses both points and zeroes the length, so a non-instant beam grows from nothing after
    /// respawn.
    /// </summary>
    private void ClearLineRenderer()
    {
        _lineRendererPositions[0] = Vector3.zero;
        _lineRendererPositions[1] = Vector3.zero;
        _lineRenderer.SetPosition(0, _lineRendererPositions[0]);
        _lineRenderer.SetPosition(1, _lineRendererPositions[1]);
        _currentBeamLength = 0f;
    }

    private void RaycastForNewTarget()
    {
        var finalTarget = (Vector2) _myTransform.position;
        SourcePosition = finalTarget;
        var rightDir = _myRight;

        // Trigger colliders are excluded from this cast only; the global setting is restored
        // immediately after so other queries are unaffected.
        var queriesHitTriggers = Physics2D.queriesHitTriggers;
        Physics2D.queriesHitTriggers = false;
        var count = Physics2D.CircleCastNonAlloc(_myTransform.position, CircleCastRadius, rightDir, _preAllocatedRaycastHitArray, MaximumBeamLength, CastLayerMask);
        Physics2D.queriesHitTriggers = queriesHitTriggers;

        _allowedMagnitude = MaximumBeamLength;

        

        if (IsCollidable)
        {
            if (count == 0)
            {
                SetCollisionState(BeamCollisionState.NotColliding);
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    // Skips the owner's own collider. Min keeps the nearest accepted hit, so hit
                    // order does not matter.
                    if (Owner==null || _preAllocatedRaycastHitArray[i].collider.transform != OwnerTransform)
                    {
                        // A hit on a damage layer whose entity has a DestroyableStatEntity is
                        // passed through when StopOnlyOnNonDamageable is set.
                        if (StopOnlyOnNonDamageable &&
                            DamageMask.Contains(_preAllocatedRaycastHitArray[i].collider.gameObject.layer))
                        {
                            var entity = _preAllocatedRaycastHitArray[i].collider.GetComponentInParent<EntityInterface>();

                            if (entity!=null && entity.DestroyableStatEntity!=null)
                            {
                                continue;
                            }
                        }

                        // finalTarget from a hit is replaced below; only _allowedMagnitude carries
                        // the result forward.
                        finalTarget = _preAllocatedRaycastHitArray[i].point;

                        var distTo = finalTarget - SourcePosition;
                        _allowedMagnitude = Mathf.Min(distTo.magnitude, _allowedMagnitude);
                    }
                }
            }
        }

        

        if (IsInstant)
        {
            _currentBeamLength = _allowedMagnitude;
            finalTarget = SourcePosition + (Vector2) rightDir*_allowedMagnitude;
        }
        else
        {
            // Growth per step is BeamGrowSpeed times the step time, so 5 × 0.02 gives 0.1 units.
            // The clamp shortens the beam at once when an obstacle appears.
            _currentBeamLength += Time.deltaTime * BeamGrowSpeed;
            if (_currentBeamLength > _allowedMagnitude)
            {
                _currentBeamLength = _allowedMagnitude;
            }

            finalTarget = SourcePosition + (Vector2) rightDir * _currentBeamLength;
        }

        if (IsTilingBeam)
        {
            _material.mainTextureScale = new Vector2(TilePerWorldUnit * (finalTarget - SourcePosition).magnitude, _material.mainTextureScale.y);
        }

        // The offset accumulates without bound to scroll the texture along the beam.
        _material.mainTextureOffset += new Vector2(Time.deltaTime * UvOffsetSpeed, 0);

        var dest = (Vector3) finalTarget;

        _lineRendererPositions[0] = SourcePosition;
        _lineRenderer.SetPosition(0, _lineRendererPositions[0]);

        

        _lineRendererPositions[1] = dest;
        _lineRenderer.SetPosition(1, _lineRendererPositions[1]);

        // TargetPosition and the tip object follow the drawn end, not the raw hit point.
        TargetPosition = finalTarget;

        if(TipObject != null)
        {
            TipObject.position = _lineRendererPositions[1];
        }
    }
    
    /// <summary>
    /// Runs from OnSpawned until OnDespawnDisable stops it; each pass damages, updates the
    /// collision state, then waits TickInterval.
    /// </summary>
    private IEnumerator DamageTick()
    {
        HashSet<EntityInterface> newcomers = null;

        if (!DoStayDamage)
        {
            newcomers = new HashSet<EntityInterface>();
        }

        var damagedThisTick = new HashSet<EntityInterface>();
        while (true)
        {
            damagedThisTick.Clear();
            if (!DoStayDamage)
            {
                newcomers.Clear();
            }

            // The box is centred half the beam length plus half the penetration ahead, and rotated
            // to the beam angle. Length 4 with penetration 0.5 gives a 4.5-long box centred 2.25
            // ahead.
            var count = Physics2D.OverlapBoxNonAlloc(
                _myTransform.position + _myRight * _currentBeamLength * 0.5f + (DamageCastPenetrationDistance /2f) * _myRight,
                new Vector2(_currentBeamLength + DamageCastPenetrationDistance, CircleCastRadius * 2f),
                Vector2Extension.ToAngleDegrees(_myRight),
                _preAllocatedColliderArray, CastLayerMask);

            var didDamageAnyone = false;
            
            for (int i = 0; i < count; i++)
            {
                // Colliders outside DamageMask still count toward count for the collision state,
                // but cannot be damaged.
                if (!DamageMask.Contains(_preAllocatedColliderArray[i].gameObject.layer)) continue;

                var entity = _preAllocatedColliderArray[i].GetComponentInParent<EntityInterface>();

                // Add returning false means this entity already took damage through another
                // collider this tick; the owner is always excluded.
                if (entity != null && entity != Owner && damagedThisTick.Add(entity))
                {
                    if (!DoStayDamage)
                    {
                        newcomers.Add(entity);
                    }

                    // An entity still inside is recorded as a newcomer so it stays in the set, but
                    // it is not damaged again.
                    if (!DoStayDamage && _entitiesInside.Contains(entity)) continue;

                    if (!DoStayDamage)
                    {
                        _entitiesInside.Add(entity);
                    }
                    
                    var receiver = entity.DamageReciever;

                    if (receiver != null)
                    {
                        receiver.ChangeHealth(this, -DamagePerTick);
                    }

                    Trigger(_preAllocatedColliderArray[i].gameObject);

                    didDamageAnyone = true;
                }
            }
            
            if (!DoStayDamage)
            {
                // Drops entities not seen this tick, so leaving and re-entering the beam damages
                // them again.
                _entitiesInside.IntersectWith(newcomers);
            }
            
            // In enter-only mode, an entity that stays inside is skipped before didDamageAnyone is
            // set, so later ticks report CollidingWithNonDamageable.
            if (count>0)
            {
                if (didDamageAnyone)
                {
                    SetCollisionState(BeamCollisionState.CollidingWithDamageable);
                }
                else
                {
                    SetCollisionState(BeamCollisionState.CollidingWithNonDamageable);
                }
            }
            else
            {
                SetCollisionState(BeamCollisionState.NotColliding);
            }
            

            // Counts down in physics steps: TickInterval 0.5 at a fixedDeltaTime of 0.02 waits 25
            // steps.
            var lastTickTime = TickInterval;
            while (lastTickTime > 0f)
            {
                yield return new WaitForFixedUpdate();
                lastTickTime -= Time.fixedDeltaTime;
            }
        }
    }

    /// <summary>
    /// Replaces only the cast mask; DamageMask is unchanged.
    /// </summary>
    public void SetLayerMask(LayerMask layermask)
    {
        CastLayerMask = layermask;
    }
}
