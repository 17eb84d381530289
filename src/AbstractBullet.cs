/*
 * Moves a pooled 2D projectile, sweeps its path for hits and reacts to each hit. Each
 * `UpdateState` call runs three steps in order. `UpdateStateNoRaycast` advances speed, lifetime
 * and oscillation and returns this frame's displacement. `CheckRaycast` sweeps that displacement
 * with a ray or circle cast and keeps the first solid collider plus every trigger. `HandleHits`
 * moves the bullet, sends hits through `OnHit` and `OnHitWOEvents` (hit receivers, buffs, damage,
 * bounce, pierce), and ends the bullet once the lifetime factor reaches one. `Setup` must run
 * first: through `OnStart` and `OnCustomReset` it rolls offsets, sizes the split bookkeeping,
 * resets counters and allocates the cast buffers the sweep needs. Splits spawn effects or
 * sub-bullets on bullet events and at lifetime intervals.
 */
using Belvaren.Systems.TriggerEffect;
using DallaTec;
using StatSystem;
using Utilities;

using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Concrete bullets supply `Position`, `CanModifySpeed`, `HandleHoming` and `AddUnrestrictedForce`.
/// Implementing `IPhysicsAffected` lets the bullet itself receive knockback-style forces.
/// </summary>
public abstract class AbstractBullet : PoolSpawnedMonoBehaviour, IDamageCarrier, IPhysicsAffected
{
    #region Subclasses
    /// <summary>
    /// One spawn rule. It can spawn an effect prefab, fire sub-bullets, or both. `Split.Event`
    /// selects when it fires; for lifetime splits, `Split.Value` is the interval in lifetime-factor
    /// units. A null `BulletPrefab` makes `Subsplit` take bullets from the pool's `SubPool`.
    /// </summary>
    [Serializable]
    public struct SubsplitDefinition
    {
        public Transform EffectPrefab;
        public bool FireSubbullets;
        public AbstractBullet BulletPrefab;
        public SplitDefinition Split;
    }

    #endregion


    #region Fields
    #region Data

    protected const float BULLET_MASS = 2f;

    /// <summary>
    /// Rolled in `OnStart` as a distance, then divided by the mid-lifetime speed so it becomes
    /// extra time added inside `FinalDistance`.
    /// </summary>
    protected float _finalDistanceOffset;
    /// <summary>
    /// Rolled in `OnStart` and added to the evaluated speed curve before the owner's speed modifier
    /// multiplies the sum.
    /// </summary>
    protected float _finalSpeedOffset;


    [SerializeField]
    protected TargetInterface _owner;
    private BulletFactory.BulletPool _pool;
    private BulletFactory.BulletPool _mySubpool;


    [FormerlySerializedAs("Stats")]
    public BaseBulletStats BaseStats;
    /// <summary>
    /// Created whenever `MyPool` is assigned. `UpdateStateNoRaycast` re-caches it at the current
    /// lifetime factor before any stat is read.
    /// </summary>
    private FrameCacheBulletStats _cacheStats;

    public StaticBulletData Data;

    public List<SubsplitDefinition> Subsplits = new List<SubsplitDefinition>();
    /// <summary>
    /// Index-parallel to `Subsplits`; holds the lifetime factor at which each lifetime split last
    /// fired. It is sized in `Setup` and zeroed on every reset.
    /// </summary>
    private List<float> _lastLifetimeSplits = new List<float>();

    /// <summary>
    /// Built in `Setup` from `Stats.GetSplits()`. `_lastModifierLifetimeSplits` is kept
    /// index-parallel to it the same way `_lastLifetimeSplits` is for `Subsplits`.
    /// </summary>
    protected List<SubsplitDefinition> _modifierSplits;
    private List<float> _lastModifierLifetimeSplits = new List<float>();

    /// <summary>
    /// Addons are spawned as children at each reset and returned to the pool at the next reset.
    /// </summary>
    protected List<AbstractBulletAddon> _addons = new List<AbstractBulletAddon>();

    #region Playing state stuff
    [Header("Owner data - edit time"), PlayingState(PlayingStateAttributeType.Normal, PlayingStateAttributeType.Disabled)]
    public bool IsPlayerBullet = true;

    [Header("Hit Base Prevention")]
    public bool UseHitReceiveAtAll = true;
    /// <summary>
    /// Together with `DidUseHitReceive`, limits `HitReceiver` calls to one. Both `Did*` flags are
    /// cleared only in `OnEnd` when the bullet despawns.
    /// </summary>
    public bool UseHitReceiveOnce;
    /// <summary>
    /// When set, bounce, pierce and damage visual cues fire at most once per object instance ID.
    /// The ID sets are cleared in `OnStart`.
    /// </summary>
    public bool CacheVisualTargetsOnce;
    /// <summary>
    /// When false, `CheckRaycast` filters repeat sightings of solid colliders using `_preHashset`
    /// and `_lastBounceCollider`.
    /// </summary>
    public bool SkipDuplicateHits;
    public bool CanHitOwner;

    [Header("Runtime")]
    public bool DidUseHitReceive;

    public bool DidUseBounceReceive;

    #endregion

    [Header("Effects")]
    public List<AbstractEffect> EffectsOnHitList = new List<AbstractEffect>();

    #endregion

    #region Runtime
    protected Transform _myTransform;
    /// <summary>
    /// Minus one for infinite piercing. Set from `StartingPierceCount` on each reset.
    /// </summary>
    protected int _pierceRemaining;
    protected int _bounceRemaining;
    protected float _currentSpeed;
    protected Vector2 _currentVelocity;
    protected float _currentLifetime;
    protected float _currentRotation;

    private HashSet<int> _pierceHitObjectInstanceIDHashSet = new HashSet<int>();
    private HashSet<int> _bounceHitObjectInstanceIDHashSet = new HashSet<int>();
    private HashSet<int> _knockbackHitObjectInstanceIDHashSet = new HashSet<int>();

    [Header("Cached At Runtime")]
    public List<AbstractBulletVisualModifier> VisualModifiers = new List<AbstractBulletVisualModifier>();
    #endregion

    private const int PREALLOCATED_COUNT = 10;
    /// <summary>
    /// Ten-slot buffer for the non-alloc casts. A full buffer triggers a second, solid-only cast in
    /// `CheckRaycast`.
    /// </summary>
    private RaycastHit2D[] _preallocatedHits;

    /// <summary>
    /// Every solid collider the sweep has passed this life. It is cleared on reset and feeds the
    /// duplicate-hit filter.
    /// </summary>
    private HashSet<Collider2D> _preHashset;
    private Collider2D _lastBounceCollider;

    /// <summary>
    /// Multiplies the speed so direction stays consistent when the speed curve goes negative.
    /// Example: the speed goes from 5 to -2, and the velocity flips to -2 times the old direction
    /// while the sign becomes -1. Next frame the normal is the flipped direction and -1 * -2 keeps
    /// it there; with a fixed sign of 1 the velocity would flip back every frame. A near-zero speed
    /// leaves the sign unchanged.
    /// </summary>
    protected float _lastFrameSpeedSign = 1f;

    private bool _hitCollider;

    /// <summary>
    /// Multiplied by the bounce damage factor on every bounce. It is restored from
    /// `_originalDamageModifier` at each reset and handed to sub-bullets.
    /// </summary>
    protected float _additionalDamageModifier = 1f;

    /// <summary>
    /// Objects whose affectors have received `OnBulletEnter`. `HandleHits` sends `OnBulletExit`
    /// when such an object is missing from a frame's trigger hits.
    /// </summary>
    private HashSet<GameObject> _insideOfAffector = new HashSet<GameObject>();

    private float _originalDamageModifier;
    private bool _didHitBeforeDetonate;

    /// <summary>
    /// Drawn once per life in `OnStart` so every offset-amplitude sample in that life uses the same
    /// position and the wiggle stays consistent.
    /// </summary>
    private float _randomSeed;
    #endregion


    #region Editor methods
    /// <summary>
    /// Shows the circle-cast radius at lifetime factor zero. It uses the curve and the amplitude
    /// midpoint but not the transform scale that the runtime sweep multiplies in.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (Data.Type == StaticBulletData.CastType.Circlecast)
        {
            GizmoUtilities.DrawCircle(transform.position, Stats.EvaluateCircleCastCurve(0) * Stats.GetCircleCastAmplitude(0).Sample(0.5f), Color.green);
        }
    }
    #endregion

    #region Accessors
    public virtual Vector2 Velocity
    {
        get { return _currentVelocity; }
        set { _currentVelocity = value; }
    }

    /// <summary>
    /// Lifetime times mid-lifetime speed, e.g. 2 * 10 = 20. It ignores the rolled offsets and the
    /// owner's speed modifier.
    /// </summary>
    public float ProjectedBulletTravelDistance
    {
        get { return Stats.GetLifetime() * Stats.EvaluateSpeed(0.5f); }
    }

    /// <summary>
    /// Measured in the same units as `_currentLifetime`, since it is the divisor that turns
    /// lifetime into the lifetime factor. Example: speed stat 2 gives distance modifier 0.5; with
    /// lifetime 2 and offset 0 the result is 1, so the bullet flies twice as fast for half as long
    /// and covers the same distance.
    /// </summary>
    public float FinalDistance
    {
        get { return _bulletDistanceModifier * (Stats.GetLifetime() + _finalDistanceOffset); }
    }

    #region Actual one
    /// <summary>
    /// Assigning a pool builds a fresh per-frame stats cache from the pool's stats. Assigning null
    /// keeps the old cache, but `Stats` then falls back to `BaseStats`.
    /// </summary>
    public BulletFactory.BulletPool MyPool
    {
        get { return _pool; }
        set
        {
            _pool = value;
            if (_pool != null)
                _cacheStats = new FrameCacheBulletStats(_pool.Stats);
        }
    }

    public TargetInterface Owner
    {
        get { return _owner; }
        set { _owner = value; }
    }

    public IDamageCarrier Parent { get; protected set; }

    public AbstractBulletStats Stats
    {
        get
        {
            return MyPool == null ? (AbstractBulletStats)BaseStats : _cacheStats;
        }
    }

    public abstract Vector2 Position { get; set; }
    #endregion

    public int StartingPierceCount { get; protected set; }

    public int StartingBounceCount { get; protected set; }

    public bool IsSplitting { get; protected set; }

    public Transform MyTransform
    {
        get { return _myTransform; }
    }

    /// <summary>
    /// Factor the current frame moves toward. It is committed to `CurrentLifetimeFactor` only at
    /// the end of `HandleHits`, so hits, splits and damage within a frame all use the factor at the
    /// frame's start.
    /// </summary>
    public float NextLifetimeFactor { get; protected set; }

    public float CurrentLifetimeFactor { get; protected set; }

    /// <summary>
    /// Includes the damage-modifier curve at the current factor. `Subsplit` hands this value to
    /// carriers inside effect prefabs.
    /// </summary>
    public float CurrentDamageModifier
    {
        get { return _additionalDamageModifier * Stats.EvaluateDamageModifier(CurrentLifetimeFactor); }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Prepares a spawned bullet for a new flight. The order is: owner-based modifiers, split
    /// bookkeeping, starting bounce and pierce counts, then `OnStart` (which resets per-life
    /// state), and finally any Start-event splits at the reset position.
    /// </summary>
    public void Setup(TargetInterface owner, IDamageCarrier parent)
    {
        _owner = owner;

        Parent = parent;

        _bulletSpeedModifier = 1f;
        _bulletDistanceModifier = 1f;
        _bulletKnockbackFactor = 1f;

        // Modifiers stay at 1 unless the subclass allows speed changes and the owner has the
        // matching stats. Example: a bullet speed stat of 1.25 gives a distance modifier of 0.8.
        if (CanModifySpeed() && owner != null)
        {
            var stats = owner.AsEntityInterface.DestroyableStatEntity;

            if (stats != null)
            {
                var bulletSpeedStat = stats.GetStatOfType(StatType.BulletSpeed);
                if (bulletSpeedStat != null)
                {
                    _bulletSpeedModifier = bulletSpeedStat.FinalValue;
                    _bulletDistanceModifier = (1 / _bulletSpeedModifier);
                }

                var bulletTargetKnockbackStat = stats.GetStatOfType(StatType.BulletTargetKnockback);
                if (bulletTargetKnockbackStat != null)
                {
                    _bulletKnockbackFactor = bulletTargetKnockbackStat.FinalValue;
                }
            }
        }


        // Snapshot restored by every reset, so damage lost to bounces in one life does not carry
        // into the next.
        _originalDamageModifier = _additionalDamageModifier;

        _lastLifetimeSplits.Clear();
        for (int i = 0; i < Subsplits.Count; i++)
            _lastLifetimeSplits.Add(0f);

        // Modifier splits fire sub-bullets only when they have no `SplitPrefab`. Their null
        // `BulletPrefab` routes sub-bullets through `MyPool.SubPool`.
        _modifierSplits = new List<SubsplitDefinition>();
        var modifierSplits = Stats.GetSplits();
        if (modifierSplits != null)
        {
            if (modifierSplits.Count > 0)
                IsSplitting = true;

            _lastModifierLifetimeSplits.Clear();
            for (int i = 0; i < modifierSplits.Count; i++)
            {
                _modifierSplits.Add(new SubsplitDefinition()
                {
                    EffectPrefab = modifierSplits[i].SplitPrefab,
                    FireSubbullets = modifierSplits[i].SplitPrefab == null,
                    BulletPrefab = null,
                    Split = modifierSplits[i]
                });
                _lastModifierLifetimeSplits.Add(0f);
            }
        }

        StartingBounceCount = Stats.GetBounceDefinition().BounceTimes;

        PiercingDefinition piercing = Stats.GetPiercingDefinition();
        // Infinite piercing is stored as -1, and `OnHitWOEvents` keeps decrementing it.
        StartingPierceCount = (piercing.Type == PiercingDefinition.PiercingType.Infinite) ? -1 : piercing.PierceCount;

        OnStart();
        HandleSplits(BulletEventType.Start);
    }
    public virtual void SetDamageModifier(float damageModifier)
    {
        _additionalDamageModifier = damageModifier;
    }
    #endregion


    #region Update
    /// <summary>
    /// Returns this frame's displacement without moving the bullet. It also updates speed,
    /// velocity, rotation and the next lifetime factor, and fires due lifetime splits.
    /// </summary>
    protected Vector2 UpdateStateNoRaycast(float deltaTime)
    {
        // Must come before any `Stats` read in this method so those reads see values for the
        // current factor.
        if (_cacheStats != null)
            _cacheStats.Cache(CurrentLifetimeFactor);

        if (deltaTime < 0)
        {
            Debug.Log("Negative DELTA TIME!");
        }

        _currentSpeed = (_finalSpeedOffset + Stats.EvaluateSpeed(CurrentLifetimeFactor)) * _bulletSpeedModifier;
        Vector2 normal;
        // A zero velocity has no direction, so the transform's right axis supplies it.
        if (_currentVelocity == Vector2.zero)
            normal = _myTransform.right;
        else
            normal = _currentVelocity.normalized;
        _currentVelocity = _lastFrameSpeedSign * _currentSpeed * normal;
        if (!Mathf.Approximately(_currentSpeed, 0f))
            _lastFrameSpeedSign = Mathf.Sign(_currentSpeed);


        _currentLifetime += deltaTime;

        // Example: 0.4 seconds alive with `FinalDistance` 2 gives a factor of 0.2.
        NextLifetimeFactor = _currentLifetime / FinalDistance;
        float lifetimeDelta = NextLifetimeFactor - CurrentLifetimeFactor;

        Vector2 deltaPosition = _currentVelocity;
        if (lifetimeDelta != 0f)
        {
            // Oscillation compensation
            var oscillationSlope = (Stats.EvaluateOffsetCurve(NextLifetimeFactor) - Stats.EvaluateOffsetCurve(CurrentLifetimeFactor)) / lifetimeDelta;
            // The offset curve's slope per factor unit, times an amplitude sampled at the per-life
            // seed, becomes a sideways speed.
            var sampleValue = oscillationSlope * Stats.GetOffsetAmplitude(CurrentLifetimeFactor).Sample(_randomSeed);

            // The perpendicular is the direction rotated 90 degrees counter-clockwise.
            deltaPosition += new Vector2(-normal.y, normal.x) * sampleValue;
        }

        // Rotation follows the combined motion, so the visual angle tracks the oscillation rather
        // than the bare travel direction.
        _currentRotation = (deltaPosition != Vector2.zero) ? deltaPosition.ToAngleDegrees() : normal.ToAngleDegrees();

        deltaPosition *= deltaTime;

        // Runs before the bullet moves and before the factor advances, so lifetime splits spawn at
        // the frame-start position.
        HandleLifetimeSplits();

        return deltaPosition;
    }

    /// <summary>
    /// Per-frame sweep results, refilled by `CheckRaycast` and consumed by `HandleHits` and
    /// `Subsplit`.
    /// </summary>
    private List<RaycastHit2D> _hitInfoTriggers = new List<RaycastHit2D>();
    private RaycastHit2D _hitInfoCollider = new RaycastHit2D();
    private HashSet<GameObject> _hitInfoObjects = new HashSet<GameObject>();

    /// <summary>
    /// Fills the per-frame hit state from a sweep along `deltaPosition`. It keeps the first solid
    /// collider that passes the owner and duplicate filters, plus every trigger hit.
    /// </summary>
    protected void CheckRaycast(Vector2 deltaPosition)
    {
        if (_hitInfoObjects.Count > 0)
        {
            _hitInfoObjects.Clear();
        }

        if (_hitInfoTriggers.Count > 0)
        {
            _hitInfoTriggers.Clear();
        }

        _hitCollider = false;
        _hitInfoCollider = new RaycastHit2D();

        int count = 0;

        // These are global physics settings. They are forced on for the sweep so triggers and
        // start-overlapping colliders count, and they are restored before the filtering loop.
        var query = Physics2D.queriesHitTriggers;
        var queryInColliders = Physics2D.queriesStartInColliders;
        Physics2D.queriesHitTriggers = true;
        Physics2D.queriesStartInColliders = true;

        if (_hitList.Count > 0)
        {
            _hitList.Clear();
        }

        if (Data.Type == StaticBulletData.CastType.Raycast)
        {
            // Fetched lazily from the manager. The value is fetched again on any cast while it is
            // still zero or negative.
            if (_bulletRaycastOffset <= 0)
            {
                _bulletRaycastOffset = WeaponComponentManager.Instance.BulletRaycastOffset;
            }

            // The ray starts ahead of `Position` by the offset, yet its length is the full frame
            // displacement.
            count = Physics2D.RaycastNonAlloc(
                Position + deltaPosition.normalized * _bulletRaycastOffset, deltaPosition,
                _preallocatedHits, deltaPosition.magnitude,
                (int)this.Data.CollisionMask);
        }
        else
        {
            #region Get radius
            // Largest axis of the transform scale, times the cast curve and the amplitude
            // midpoint. Example: scale 0.5, curve 2, amplitude 1 gives radius 1.
            float radius = Mathf.Max(_myTransform.localScale.x, _myTransform.localScale.y, _myTransform.localScale.z);
            float lifetimeFactor = CurrentLifetimeFactor;
            radius *= Stats.EvaluateCircleCastCurve(lifetimeFactor) * Stats.GetCircleCastAmplitude(lifetimeFactor).Sample(
                0.5f);
            #endregion
            count = Physics2D.CircleCastNonAlloc(
                Position,
                radius,
                deltaPosition,
                _preallocatedHits, deltaPosition.magnitude,
                (int)this.Data.CollisionMask);
        }

        for (int i = 0; i < count; i++)
        {
            _hitList.Add(_preallocatedHits[i]);
        }

        // A full buffer may have dropped hits. A second cast with triggers off finds the nearest
        // solid collider and appends it unless already listed, which is why `_hitList` has room
        // for eleven.
        if (count == _preallocatedHits.Length)
        {
            Physics2D.queriesHitTriggers = false;

            RaycastHit2D hit;
            if (Data.Type == StaticBulletData.CastType.Raycast)
            {
                hit = Physics2D.Raycast(Position + deltaPosition.normalized * _bulletRaycastOffset, deltaPosition, deltaPosition.magnitude,
                    (int)Data.CollisionMask);
            }
            else
            {
                #region Get radius
                float radius = Mathf.Max(_myTransform.localScale.x, _myTransform.localScale.y, _myTransform.localScale.z);
                float lifetimeFactor = CurrentLifetimeFactor;
                radius *= Stats.EvaluateCircleCastCurve(lifetimeFactor) * Stats.GetCircleCastAmplitude(lifetimeFactor).Sample(0.5f);
                #endregion
                hit = Physics2D.CircleCast(
                Position + deltaPosition.normalized * _bulletRaycastOffset,
                    radius,
                    deltaPosition,
                    deltaPosition.magnitude,
                    (int)Data.CollisionMask);
            }

            if (hit.collider != null && _hitList.FindIndex((rh) => { return rh.collider == hit.collider; }) == -1)
            {
                _hitList.Add(hit);
            }
        }

        Physics2D.queriesHitTriggers = query;
        Physics2D.queriesStartInColliders = queryInColliders;

        if (_hitList.Count > 0)
        {

            // Non-alloc cast results come ordered by distance, so the first solid collider kept
            // below is the nearest.
            for (int i = 0; i < _hitList.Count; i++)
            {
                RaycastHit2D hit = _hitList[i];

                // Owner filtering applies to solid colliders only; triggers on the owner still
                // register.
                if (!CanHitOwner && !hit.collider.isTrigger) // For performance purposes
                {
                    var owner = hit.collider.GetComponentInParent<TargetInterface>();
                    if (owner == Owner)
                        continue;
                }

                // A collider seen for the first time is recorded. A repeat is skipped when no
                // bounce has happened yet in this life, or when it is the collider just bounced
                // off and the hit lies on the side its normal faces or at the bullet's position.
                // Any other repeat counts again.
                if (!SkipDuplicateHits && !hit.collider.isTrigger)
                {
                    if (_preHashset.Contains(hit.collider))
                    {
                        var direction = hit.point - Position;
                        bool smallMagnitude = Mathf.Approximately(direction.sqrMagnitude, 0f);
                        bool dotCheck = smallMagnitude || Vector2.Dot(hit.normal, direction.normalized) > 0;

                        if (_lastBounceCollider == null || (hit.collider == _lastBounceCollider && dotCheck))
                            continue;
                    }
                    else
                        _preHashset.Add(hit.collider);

                }

                if (hit.collider.isTrigger)
                {
                    _hitInfoObjects.Add(hit.collider.gameObject);

                    _hitInfoTriggers.Add(hit);
                }
                else
                {
                    #region First collider check
                    if (!_hitCollider)
                    {
                        _hitCollider = true;
                        _hitInfoCollider = hit;
                    }
                    #endregion
                }
            }
        }
    }

    private List<UnityEngine.RaycastHit2D> _hitList = new List<RaycastHit2D>(PREALLOCATED_COUNT + 1); // 11 since we need the edge case in
    protected float _bulletSpeedModifier = 1f;
    protected float _bulletDistanceModifier = 1f;
    protected float _bulletKnockbackFactor = 1f;
    private float _bulletRaycastOffset = -1f;

    /// <summary>
    /// Applies the sweep results: moves the bullet, dispatches hits, sends affector exits, then
    /// either ends the bullet or advances its lifetime factor.
    /// </summary>
    protected void HandleHits(Vector2 deltaPosition)
    {
        // With stop-on-hit, the bullet snaps to the hit point, and a circle cast is pushed out by
        // its radius along the normal so it touches rather than overlaps. Otherwise the full
        // displacement is applied even through a solid hit, and a bounce only changes the velocity
        // used next frame.
        if (_hitCollider && Stats.GetStopOnHit())
        {
            this.Position = _hitInfoCollider.point;
            if (this.Data.Type == StaticBulletData.CastType.Circlecast)
            {
                #region Get radius
                float radius = Mathf.Max(_myTransform.localScale.x, _myTransform.localScale.y, _myTransform.localScale.z);
                float lifetimeFactor = CurrentLifetimeFactor;
                radius *= Stats.EvaluateCircleCastCurve(lifetimeFactor) * Stats.GetCircleCastAmplitude(lifetimeFactor).Sample(0.5f);
                #endregion
                this.Position += _hitInfoCollider.normal * radius;
            }
        }
        else
            Move(deltaPosition);

        // The solid hit is processed before triggers, so any bounce it causes has already changed
        // `Velocity` when triggers are handled.
        if (_hitCollider)
        {
            OnHit(_hitInfoCollider);
        }
        if (_hitInfoTriggers.Count > 0)
        {
            for (int i = 0; i < _hitInfoTriggers.Count; i++)
            {
                var hit = _hitInfoTriggers[i];

                OnHit(hit);
            }
        }
        // Exits are evaluated only on frames where at least one trigger object was swept.
        if (_hitInfoObjects.Count > 0 && _insideOfAffector.Count > 0)
        {
            // Removals are collected first because a `HashSet` cannot change while it is
            // enumerated.
            var removeList = new List<GameObject>();
            foreach (var f in _insideOfAffector)
            {
                if (!_hitInfoObjects.Contains(f))
                {
                    var container = f.GetComponent<BulletAffectorContainer>();
                    if (container == null)
                    {
                        container = f.AddComponent<BulletAffectorContainer>();
                        container.Cache();
                    }

                    List<IBulletAffector> invokerList = container.BulletAffectorList;
                    for (int i = 0; i < invokerList.Count; i++)
                    {
                        if (!invokerList[i].IsActive())
                            continue;

                        invokerList[i].OnBulletExit(this);
                    }

                    removeList.Add(f);
                }
            }

            for (int i = 0; i < removeList.Count; i++)
            {
                _insideOfAffector.Remove(removeList[i]);
            }
        }

        // The check uses the committed factor, so a bullet whose next factor passes 1 ends one
        // frame later. Example: current 0.95 and next 1.02 means the factor becomes 1.02 this
        // frame and the bullet ends on the following update.
        if (CurrentLifetimeFactor >= 1f)
        {
            if (Data.Material != null)
            {
                Data.Material.ExecuteEnd(Position, Quaternion.Euler(0, 0, Velocity.ToAngleDegrees()));
                Data.Material.ExecuteEndWithoutHit(Position, Quaternion.Euler(0, 0, Velocity.ToAngleDegrees()));
            }

            OnEnd();
        }
        else
        {
            CurrentLifetimeFactor = NextLifetimeFactor;

            // Homing runs only after the factor has advanced, and never on the ending frame.
            if (Stats.DoUseHoming)
            {
                HandleHoming();
            }
        }
    }

    /// <summary>
    /// Per-frame entry point. The sweep needs the displacement from the state step, and hit
    /// handling needs the sweep's results, so the three calls must stay in this order. Visual
    /// modifiers run last, after position and state are final.
    /// </summary>
    public void UpdateState(float deltaTime)
    {
        var deltaPosition = UpdateStateNoRaycast(deltaTime);

        CheckRaycast(deltaPosition);

        HandleHits(deltaPosition);

        for (int i = 0; i < VisualModifiers.Count; i++)
        {
            VisualModifiers[i].PostBulletUpdate(deltaTime);
        }
    }
    #endregion

    #region Movement methods
    protected void Move(Vector2 deltaPosition)
    {
        Position += deltaPosition;
    }
    #endregion

    #region Event methods

    protected abstract bool CanModifySpeed();


    /// <summary>
    /// Resets all per-life state. It runs from `OnStart`, after `_randomSeed` has been drawn, and
    /// allocates the cast buffers on first use.
    /// </summary>
    protected virtual void OnCustomReset()
    {
        _currentLifetime = 0f;
        CurrentLifetimeFactor = 0f;

        // Shifts the start position along `up` to the offset curve's value at factor zero, using
        // the same seed as the per-frame oscillation.
        float currentOffset = Stats.EvaluateOffsetCurve(CurrentLifetimeFactor) *
                      Stats.GetOffsetAmplitude(CurrentLifetimeFactor).Sample(_randomSeed);

        _myTransform.position += _myTransform.up * (currentOffset);

        #region Trigger Factor
        _pierceRemaining = StartingPierceCount;
        _bounceRemaining = StartingBounceCount;
        #endregion

        #region Movement
        // Raw curve speed without the rolled offset or owner modifier; the first
        // `UpdateStateNoRaycast` replaces it.
        _currentVelocity = Stats.EvaluateSpeed(0) * _myTransform.right; // Non normalized movement
        _currentRotation = Velocity.ToAngleDegrees();
        #endregion

        SetDamageModifier(_originalDamageModifier);

        for (int i = 0; i < _lastLifetimeSplits.Count; i++)
            _lastLifetimeSplits[i] = 0f;

        for (int i = 0; i < _lastModifierLifetimeSplits.Count; i++)
            _lastModifierLifetimeSplits[i] = 0f;

        _insideOfAffector.Clear();

        // The speed left from the previous life is cleared, so each life starts with a positive
        // sign.
        _currentSpeed = 0f;
        _lastFrameSpeedSign = 1f;

        _hitCollider = false;

        // Allocated once per instance and cleared on later lives.
        if (_preallocatedHits == null)
            _preallocatedHits = new RaycastHit2D[PREALLOCATED_COUNT];
        else
            Array.Clear(_preallocatedHits, 0, _preallocatedHits.Length);

        if (_preHashset == null)
            _preHashset = new HashSet<Collider2D>();
        else
            _preHashset.Clear();

        _lastBounceCollider = null;


        // Addons from the previous life are unset and despawned before this life's addons are
        // spawned as children and set up with this bullet as parent.
        if (_addons != null)
        {
            var length = _addons.Count;
            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    _addons[i].Unsetup();
                    Utilities.Pool.Instance.Despawn(_addons[i].transform, true);
                }
                _addons.Clear();
            }
        }
        var addons = Stats.GetAddons();
        if (addons != null)
        {
            for (int i = 0; i < addons.Count; i++)
            {
                var pooledAddon =
                    Utilities.Pool.Instance.Spawn(addons[i].transform, _myTransform.position, _myTransform.rotation, _myTransform);
                var addon = pooledAddon.GetComponent<AbstractBulletAddon>();
                addon.Setup(Owner, this);

                _addons.Add(addon);
            }
        }

        _didHitBeforeDetonate = false;
    }

    /// <summary>
    /// Starts a life: rolls offsets and the seed, resets state, applies owner recoil, and
    /// initialises visual modifiers.
    /// </summary>
    protected virtual void OnStart()
    {
        if (CacheVisualTargetsOnce)
        {
            _pierceHitObjectInstanceIDHashSet.Clear();
            _bounceHitObjectInstanceIDHashSet.Clear();
            _knockbackHitObjectInstanceIDHashSet.Clear();
        }


        _finalSpeedOffset = Stats.GetBaseSpeedOffset().Sample(UnityEngine.Random.value);

        // Converts the rolled distance offset to time. Example: offset 3 at mid speed 10 adds 0.3
        // to the lifetime. A near-zero mid speed makes it zero.
        _finalDistanceOffset = Stats.GetBaseDistanceOffset().Sample(UnityEngine.Random.value);
        float currentSpeed = Stats.EvaluateSpeed(0.5f);
        if (!Mathf.Approximately(currentSpeed, 0f))
            _finalDistanceOffset /= Stats.EvaluateSpeed(0.5f);
        else
            _finalDistanceOffset = 0f;

        _randomSeed = UnityEngine.Random.value;
        OnCustomReset();

        // Runs after the reset so the recoil direction comes from the fresh velocity along the
        // transform's right axis.
        if (_owner != null && _owner.MovementBase != null)
            OnOwnerKnockback();


        for (int i = 0; i < VisualModifiers.Count; i++)
        {
            VisualModifiers[i].Initialize(this);
        }
    }

    /// <summary>
    /// Applies hit effects without affector events or a sweep. The normal points from the
    /// collider's transform toward the hit position: a collider at (0,0) and position (2,0) give
    /// (1,0). A null position uses the bullet's own.
    /// </summary>
    public virtual void ForceHit(Collider2D col, Vector2? position = null)
    {
        Vector2 colPosition = col.transform.position;
        if (position == null)
        {
            position = Position;
        }

        OnHitWOEvents(col, position.Value, (position.Value - colPosition).normalized);
    }

    /// <summary>
    /// Sends affector enter or stay events for the hit object. Triggers stop here; solid hits
    /// continue into `OnHitWOEvents`.
    /// </summary>
    protected virtual void OnHit(RaycastHit2D hitInfo)
    {
        GameObject hitObject = hitInfo.collider.gameObject;
        #region Bullet affectors
        var container = hitObject.GetComponent<BulletAffectorContainer>();
        if (container == null)
        {
            container = hitObject.AddComponent<BulletAffectorContainer>();
            container.Cache();
        }

        var invokerList = container.BulletAffectorList;
        // Read once before the loop, so on first contact every active affector on the object
        // receives Enter, even though the object is added to the set inside the loop.
        bool wasInside = _insideOfAffector.Contains(hitObject);
        for (int i = 0; i < invokerList.Count; i++)
        {
            var invoker = invokerList[i];
            if (!invoker.IsActive())
                continue;

            if (wasInside)
                invoker.OnBulletStay(this);
            else
            {
                invoker.OnBulletEnter(this, hitInfo.point);
                _insideOfAffector.Add(hitObject);
            }
        }
        #endregion


        #region Bullet alive checks
        if (hitInfo.collider.isTrigger)
            return;
        #endregion

        OnHitWOEvents(hitInfo.collider, hitInfo.point, hitInfo.normal);
    }

    /// <summary>
    /// Resolves one hit in this order: hit receivers or on-hit effects, buffs, damage, then either
    /// bounce or pierce handling. The step that ends the bullet plays the end material effect.
    /// </summary>
    protected virtual void OnHitWOEvents(Collider2D collider, Vector2 point, Vector2 normal)
    {
        #region Direct comms
        var hitObject = collider.gameObject;
        for (int i = 0; i < VisualModifiers.Count; i++)
            VisualModifiers[i].Hit(collider);
        #endregion

        #region End bullet
        var playOnEndAsWell = false;
        // Stop-on-hit bullets notify a `HitReceiver` (subject to the once flags). Other bullets
        // trigger their on-hit effect list instead.
        if (Stats.GetStopOnHit())
        {
            if (UseHitReceiveAtAll)
				if (!UseHitReceiveOnce || !DidUseHitReceive)
				{
					DidUseHitReceive = true;

					var hitReceiver = hitObject.GetComponentInParent<HitReceiver>();
					if (hitReceiver != null)
						hitReceiver.ReceiveHit(this);
				}
        }
        else
        {
            for (int i = 0; i < EffectsOnHitList.Count; i++)
                EffectsOnHitList[i].Trigger(hitObject);
        }
        #endregion

        #region Buffs
        var buffs = Stats.GetBuffs();
        if (buffs != null)
        {
            var buffReceiver = hitObject.GetComponentInParent<StatEntity>();
            if (buffReceiver != null)
            {
                for (int i = 0; i < buffs.Count; i++)
                    buffReceiver.AddBuff(buffs[i].Data, StatEntity.AddBuffCause.Bullet);
            }
        }
        #endregion

        var noBounceLeft = false;
        var isDamage = false;
        // Damage is attempted only for layers in `DamageMask`. Layers outside it, or objects
        // without a damage receiver, take the bounce path.
        if (Data.DamageMask.Contains(hitObject.layer))
        {
            isDamage = OnDamage(hitObject);
        }

        if (isDamage)
        {
            if (!playOnEndAsWell && Data.Material != null)
            {
                Data.Material.ExecuteDamage(point, Quaternion.Euler(0, 0, Velocity.ToAngleDegrees()));
                playOnEndAsWell = true;
            }
        }
        else
        {
            // With no bounces left, the bullet notifies the `HitReceiver` and ends below.
            // Otherwise it reflects its velocity about the normal and records the collider for the
            // duplicate-hit filter.
            if (_bounceRemaining <= 0)
            {
                noBounceLeft = true;
                if (UseHitReceiveAtAll)
					if (!UseHitReceiveOnce || ((!DidUseBounceReceive || !DidUseHitReceive)))
					{
						DidUseBounceReceive = true;

						var hitReceiver = hitObject.GetComponentInParent<HitReceiver>();
						if (hitReceiver != null)
							hitReceiver.ReceiveHit(this);
					}
            }
            else
            {
                _bounceRemaining--;

                HandleSplits(BulletEventType.Bounce);

                _lastBounceCollider = collider;

                Velocity = Vector2.Reflect(Velocity, normal);

                #region Damage loss
                // Each bounce compounds the loss; a factor of 0.8 twice leaves 0.64.
                _additionalDamageModifier *= Stats.GetBounceDefinition().DamageBaseModifier;
                #endregion

                bool addCue = true;
                if (CacheVisualTargetsOnce)
                {
                    int hashed = hitObject.GetInstanceID();
                    if (!_bounceHitObjectInstanceIDHashSet.Contains(hashed))
                    {
                        _bounceHitObjectInstanceIDHashSet.Add(hashed);
                    }
                    else
                    {
                        addCue = false;
                    }
                }

                if (addCue)
                {
                    for (int i = 0; i < VisualModifiers.Count; i++)
                    {
                        var count = Stats.GetBounceDefinition().BounceTimes;
                        // Example: `BounceTimes` 3 with 2 remaining after the decrement gives
                        // `Bounce(1, 3)`.
                        VisualModifiers[i].Bounce(count - _bounceRemaining, count);
                    }
                }
            }
        }


        // Fires after the bounce has reflected `Velocity`, so hit splits spawn facing the new
        // direction. The Hit event also marks the life as having hit.
        HandleSplits(BulletEventType.Hit);

        if (!playOnEndAsWell && Data.Material != null)
        {
            Data.Material.ExecuteHit(point, Quaternion.Euler(0, 0, Velocity.ToAngleDegrees())); // Normal
            playOnEndAsWell = true;
        }

        #region Pierce
        // Example with `PierceCount` 2: the first two damaging hits leave 1 and 0 and cue
        // `Pierce(1,2)` and `Pierce(2,2)`; the third ends the bullet if end-on-hit is set.
        if (isDamage)
        {
            // Only Count piercing ends on zero; other piercing types keep decrementing, so
            // infinite piercing passes minus one and goes further negative.
            if (Stats.GetPiercingDefinition().Type == PiercingDefinition.PiercingType.Count && _pierceRemaining <= 0)
            {
                if (!playOnEndAsWell && Data.Material != null)
                {
                    Data.Material.ExecuteEnd(this.Position, Quaternion.Euler(0, 0, Velocity.ToAngleDegrees()));
                    playOnEndAsWell = true;
                }

                if (Stats.GetEndOnHit())
                    OnEnd();
            }
            else
            {
                _pierceRemaining--;

                HandleSplits(BulletEventType.Pierce);
                bool addCue = true;
                if (CacheVisualTargetsOnce)
                {
                    int hashed = hitObject.GetInstanceID();
                    if (!_pierceHitObjectInstanceIDHashSet.Contains(hashed))
                    {
                        _pierceHitObjectInstanceIDHashSet.Add(hashed);
                    }
                    else
                    {
                        addCue = false;
                    }
                }
                if (addCue)
                {
                    for (int i = 0; i < VisualModifiers.Count; i++)
                    {
                        var count = Stats.GetPiercingDefinition().PierceCount;
                        VisualModifiers[i].Pierce(count - _pierceRemaining, count);
                    }
                }
            }
        }
        else if (noBounceLeft)
        {
            if (!playOnEndAsWell && Data.Material != null)
            {
                Data.Material.ExecuteEnd(this.Position, Quaternion.Euler(0, 0, Velocity.ToAngleDegrees()));
                playOnEndAsWell = true;
            }

            if (Stats.GetEndOnHit())
                OnEnd();
        }
        #endregion
    }

    /// <summary>
    /// Ends immediately, optionally moving first so end splits spawn at the given position.
    /// </summary>
    public virtual void ForceEnd(Vector2? position)
    {
        if (position != null)
            Position = position.Value;

        OnEnd();
    }

    /// <summary>
    /// Detonate splits always fire; DetonateWithoutHit also fires when no Hit event occurred this
    /// life. Despawning resets the hit-receiver flags and returns the bullet to its pool, or to the
    /// generic pool when it has none.
    /// </summary>
    protected virtual void OnEnd()
    {

        HandleSplits(BulletEventType.Detonate);
        if (!_didHitBeforeDetonate)
        {
            HandleSplits(BulletEventType.DetonateWithoutHit);
        }

        for (int i = 0; i < VisualModifiers.Count; i++)
        {
            VisualModifiers[i].Detonate();
        }

        if (Stats.GetDespawnOnEnd())
        {
            DidUseHitReceive = false;
            DidUseBounceReceive = false;

            if (MyPool == null)
                Utilities.Pool.Instance.Despawn(_myTransform);
            else
            {
                for (int i = 0; i < VisualModifiers.Count; i++)
                {
                    VisualModifiers[i].PreDespawn();
                }
                MyPool.Despawn(this);
            }

        }
    }

    /// <summary>
    /// Damage curve at the frame-start factor, times the bounce-adjusted modifier.
    /// </summary>
    protected virtual float DamageForThisFrame
    {
        get { return Stats.EvaluateDamage(CurrentLifetimeFactor) * _additionalDamageModifier; }
    }

    /// <summary>
    /// Applies damage as a negative health change, then knockback and once-per-object visual cues.
    /// It returns true whenever a damage receiver exists, which switches `OnHitWOEvents` from the
    /// bounce path to the pierce path.
    /// </summary>
    protected virtual bool OnDamage(GameObject hitObject)
    {
        var damageReceiver = hitObject.GetComponentInParent<IDamageReceiver>();
        if (damageReceiver != null)
        {
            float dmg = -DamageForThisFrame;
            damageReceiver.ChangeHealth(this, dmg);

            var phys = hitObject.GetComponentInParent<IPhysicsAffected>();
            if (phys != null)
                OnTargetKnockback(phys);

            bool addCue = true;
            if (CacheVisualTargetsOnce)
            {
                int hashed = hitObject.GetInstanceID();
                if (!_knockbackHitObjectInstanceIDHashSet.Contains(hashed))
                {
                    _knockbackHitObjectInstanceIDHashSet.Add(hashed);
                }
                else
                {
                    addCue = false;
                }
            }
            if (addCue)
            {
                for (int i = 0; i < VisualModifiers.Count; i++)
                {
                    VisualModifiers[i].Damage(damageReceiver);
                }
            }

            return true;
        }

        return false;
    }

    #region Knockback
    /// <summary>
    /// Pushes the owner opposite to the bullet's direction by the owner-knockback stat.
    /// </summary>
    protected virtual void OnOwnerKnockback()
    {
        _owner.MovementBase.AddUnrestrictedForce(-_currentVelocity.normalized * Stats.OwnerKnockback, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Pushes the target along the bullet's direction, scaled by the owner's bullet-knockback stat
    /// captured in `Setup`.
    /// </summary>
    protected virtual void OnTargetKnockback(IPhysicsAffected phys)
    {
        phys.AddUnrestrictedForce(_currentVelocity.normalized * Stats.TargetKnockback * _bulletKnockbackFactor, ForceMode2D.Impulse);
    }


    public abstract void AddUnrestrictedForce(Vector2 forceVector, ForceMode2D mode);
    #endregion
    #endregion

    #region Methods (internal)
    /// <summary>
    /// One-time setup. A zero base damage modifier becomes 1, and empty collision and damage masks
    /// default to this layer's collision matrix entry. Visual modifiers are gathered once, inactive
    /// children included.
    /// </summary>
    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        if (BaseStats.BaseDamageModifier == 0f)
            BaseStats.BaseDamageModifier = 1f;

        _myTransform = transform;

        if (Data.CollisionMask == (LayerMask)0)
            Data.CollisionMask = Physics2D.GetLayerCollisionMask(this.gameObject.layer);
        if (Data.DamageMask == (LayerMask)0)
            Data.DamageMask = Physics2D.GetLayerCollisionMask(this.gameObject.layer);

        // GetComponentsInChildren includes this! although it is said not to be...
        GetComponentsInChildren(true, VisualModifiers);
        for (int i = 0; i < VisualModifiers.Count; i++)
            VisualModifiers[i].OnFirstEnableCustom();
    }

    #region Splits
    /// <summary>
    /// Spawns one split at the bullet's position, nudged 0.1 along this frame's solid hit normal
    /// when there is one. Effect carriers receive `CurrentDamageModifier`, which includes the
    /// lifetime curve; sub-bullets receive only `_additionalDamageModifier`.
    /// </summary>
    protected virtual void Subsplit(SubsplitDefinition definition)
    {
        if (definition.EffectPrefab != null)
        {
            Vector2 pos = Position;
            if (_hitInfoCollider.collider != null)
            {
                pos += _hitInfoCollider.normal * 0.1f;
            }

            Transform parent = Utilities.Pool.Instance.Spawn(definition.EffectPrefab, pos,
                Quaternion.Euler(0.0f, 0.0f, Velocity.ToAngleDegrees()), null);

            var carriers = parent.GetComponentsInChildren<IDamageCarrier>();
            foreach (var carrier in carriers)
            {
                carrier.Setup(_owner, this);
                carrier.SetDamageModifier(CurrentDamageModifier);
            }
        }

        if (definition.FireSubbullets)
        {
            Vector2 pos = Position;
            if (_hitInfoCollider.collider != null)
            {
                pos += _hitInfoCollider.normal * 0.1f;
            }

            #region "virtuo" pool
            // A null prefab means sub-bullets come from this bullet's pool's `SubPool`, either as
            // one bullet along the current heading or laid out by the split shape.
            if (definition.BulletPrefab == null)
            {
                if (definition.Split.SplitShape == null)
                {
                    var spawnedBullet = MyPool.SubPool.Spawn(pos, Velocity.ToAngleDegrees(), Owner, this);

                    spawnedBullet.SetDamageModifier(_additionalDamageModifier);
                }
                else
                {
                    BulletFactory.Instance.SpawnSingleShapePool(MyPool.SubPool, definition.Split.SplitShape,
                    Owner, this,
                    pos,
                    Velocity,
                    _additionalDamageModifier);
                }
            }
            #endregion
            else
            {
                if (definition.Split.SplitShape == null)
                {
                    Transform parent = Utilities.Pool.Instance.Spawn(definition.BulletPrefab.transform, pos,
                        Quaternion.Euler(0.0f, 0.0f, Velocity.ToAngleDegrees()), null);
                    var carriers = parent.GetComponentsInChildren<IDamageCarrier>();
                    foreach (var carrier in carriers)
                    {
                        carrier.Setup(_owner, this);
                        carrier.SetDamageModifier(_additionalDamageModifier);
                    }
                }
                else
                {
                    BulletFactory.Instance.SpawnSingleShapePool(definition.Split.SplitShape, definition.BulletPrefab,
                        Owner, this,
                        pos,
                        Velocity,
                        _additionalDamageModifier);
                }
            }
        }
    }

    /// <summary>
    /// Fires every split, from both lists, whose event matches `eventType`. Visual modifiers get
    /// one `Split` call when at least one split fired.
    /// </summary>
    protected virtual void HandleSplits(BulletEventType eventType)
    {
        var anySplit = false;
        if (eventType == BulletEventType.Hit)
        {
            _didHitBeforeDetonate = true;
        }

        for (int i = 0; i < Subsplits.Count; i++)
        {
            var split = Subsplits[i];
            if (split.Split.Event == eventType)
            {
                Subsplit(Subsplits[i]);
                anySplit = true;
            }
        }

        if (_modifierSplits != null)
        {
            for (int i = 0; i < _modifierSplits.Count; i++)
            {
                var split = _modifierSplits[i];
                if (split.Split.Event == eventType)
                {
                    Subsplit(_modifierSplits[i]);
                    anySplit = true;
                }
            }
        }

        if (anySplit)
        {
            for (int i = 0; i < VisualModifiers.Count; i++)
            {
                VisualModifiers[i].Split();
            }
        }
    }

    /// <summary>
    /// Fires each lifetime split when the factor has grown by at least its `Value` since the split
    /// last fired. Example: with `Value` 0.25, a split fires at factor 0.26 and records it, so the
    /// next fires at 0.51 or later.
    /// </summary>
    [TODO("Merge with HandleSplits(EventType)")]
    protected virtual void HandleLifetimeSplits()
    {
        var anySplit = false;
        for (int i = 0; i < Subsplits.Count; i++)
        {
            var split = Subsplits[i];
            if (split.Split.Event == BulletEventType.Lifetime && (CurrentLifetimeFactor - _lastLifetimeSplits[i]) >= split.Split.Value)
            {
                Subsplit(split);
                _lastLifetimeSplits[i] = CurrentLifetimeFactor;
                anySplit = true;
            }
        }

        if (_modifierSplits != null)
        {
            for (int i = 0; i < _modifierSplits.Count; i++)
            {
                var split = _modifierSplits[i];
                if (split.Split.Event == BulletEventType.Lifetime && (CurrentLifetimeFactor - _lastModifierLifetimeSplits[i]) >= split.Split.Value)
                {

                    Subsplit(split);
                    _lastModifierLifetimeSplits[i] = CurrentLifetimeFactor;
                    anySplit = true;
                }
            }
        }

        if (anySplit)
        {
            for (int i = 0; i < VisualModifiers.Count; i++)
            {
                VisualModifiers[i].LifetimeSplit();
            }
        }
    }
    #endregion

    #region Homing
    /// <summary>
    /// Called from `HandleHits` after the factor advances, but only when the stats enable homing.
    /// </summary>
    protected abstract void HandleHoming();
    #endregion
    #endregion
}
