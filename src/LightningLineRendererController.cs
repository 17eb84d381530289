/*
 * Drives a beam that follows its owner, finds how far it can reach, damages what lies along it and
 * keeps spawning short lightning bolts to show it. Setup records the beam's distance and angle
 * from the owner, and each physics step AdjustTransform re-applies them. RaycastForNewTarget then
 * shortens the beam at a blocking hit and spawns bolts on a step counter. The DamageTick
 * coroutine, started in OnSpawned and stopped in OnDespawned, casts every TickInterval using the
 * _allowedMagnitude and _myRight that FixedUpdate computed. Both paths write CollisionState.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using Utilities;

public class LightningLineRendererController : DamageCarrier
{
    [Header("Parenting")]
    public bool ParentToMe;

    [Serializable]
    public class UnityEventVector2 : UnityEvent<Vector2> { };

    public enum LightningCollisionState
    {
        CollidingWithDamageable,
        CollidingWithNonDamageable,
        NotColliding,
    }

    #region Bolt Properties

    [Header("Bolt Properties")]
    public GameObject LightningLineRendererPrefab;

    [Header("Bolt Spawning")]
    public int SpawnBoltEveryXFixedUpdate = 1;
    public int BoltCountPerSpawn = 1;

    public Vector2 MinMaxBoltDuration = new Vector2(0.1f, 0.5f);

    public bool UseColorSampler;
    public ColorSampler ColorSampler;
    [HideInInspector]
    public Vector2 SourcePosition;

    [HideInInspector]
    public Vector2 TargetPosition;

    private Transform _myTransform;

    private int _currentFixedUpdateCounter;

    #endregion

    #region Damage Properties

    [Header("Damage Properties")]
    public bool WaitBeforeDamageTick;

    public float BaseDamagePerTick = 1;
    [Header("Physics")]
    public LayerMask CastLayerMask = ~(1 << 2);
    public float TickInterval = 0.5f;
    public float CircleCastOffset = 0.5f;
    /// <summary>
    /// Created once at the first tick and reused, so TickInterval is read only at that point.
    /// </summary>
    WaitForSeconds _wfs;

    [HideInInspector]
    public float WeaponDamageModifier;

    public float DEBUG_DAMAGEPERSECOND;

    #endregion

    [Header("Beam Properties")]
    public bool IsCollidable = true;

    #region Beam Size

    [Header("Beam Size")]
    public bool IsInstant = true;

    public float MaximumBeamLength = 10;
    private float _currentBeamLength;
    public float BeamGrowSpeed = 5;

    public float CircleCastRadius = 0.5f;

    /// <summary>
    /// This step's beam reach: MaximumBeamLength, or the distance to the blocking hit. It also sets
    /// the damage cast length.
    /// </summary>
    private float _allowedMagnitude;
    private float _positionOffset;
    private Quaternion _rotationOffset;
    private Vector3 _myRight = Vector3.right;

    /// <summary>
    /// Each hit buffer holds at most this many results per cast, and extra hits are dropped. The
    /// damage coroutine uses its own buffer, so it never reads the FixedUpdate cast's results.
    /// </summary>
    private const int MAX_BEAM_TARGETS = 5;
    private RaycastHit2D[] _preAllocatedColliderArray;
    private RaycastHit2D[] _preAllocatedRaycastHitArray;
    #endregion

    public Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
            {
                _myTransform = transform;
            }

            return _myTransform;
        }
    }

    public float DamagePerTick
    {
        get
        {
            return BaseDamagePerTick * WeaponDamageModifier;
        }
    }

    [Header("Collision State")]
    public LightningCollisionState CollisionState = LightningCollisionState.NotColliding;
    public SafeEvent<LightningCollisionState, LightningCollisionState> OnCollisionStateChanged = new SafeEvent<LightningCollisionState, LightningCollisionState>();

    public void SetCollisionState(LightningCollisionState newCollisionState)
    {
        // Only a real change raises the event, with the previous state passed first.
        if (newCollisionState != CollisionState)
        {
            var oldState = CollisionState;
            CollisionState = newCollisionState;
            OnCollisionStateChanged.Invoke(oldState, CollisionState);
        }
    }

    [Header("Events")]
    public UnityEventVector2 OnHitPosition = new UnityEventVector2();
    public UnityEventVector2 OnDamagePosition = new UnityEventVector2();

    public override void Setup(TargetInterface owner, IDamageCarrier parent)
    {
        // Uses _myTransform assigned in Awake. Only distance and angle are kept, so the beam later
        // sits along the owner's facing rather than at its original relative position.
        _positionOffset = (_myTransform.position - owner.Position).magnitude;
        _rotationOffset = Quaternion.Euler(0f, 0f, _myTransform.rotation.eulerAngles.z - owner.Facing.ToAngleDegrees());
        base.Setup(owner, parent);
    }

    private void AdjustTransform()
    {
        // Re-run each physics step so the beam follows the owner's movement and turning; the
        // rotation offset applied to the facing gives the cast direction.
        _myTransform.position = Owner.Position + _positionOffset * Owner.Facing;
        _myRight = _rotationOffset * Owner.Facing;
    }

    private void OnSpawned()
    {
        _currentBeamLength = 0;
        _currentFixedUpdateCounter = 0;
        // Worked value for inspection: base 1, modifier 2 and interval 0.5 give 2 / 0.5 = 4.
        DEBUG_DAMAGEPERSECOND = DamagePerTick / TickInterval;
        SourcePosition = _myTransform.position;
        StartCoroutine("DamageTick");
    }

    private void Awake()
    {
        _myTransform = transform;
        _preAllocatedColliderArray = new RaycastHit2D[MAX_BEAM_TARGETS];
        _preAllocatedRaycastHitArray = new RaycastHit2D[MAX_BEAM_TARGETS];

        // Children present before any bolt is parented are remembered, so OnDespawned only returns
        // bolts added later.
        _initiallyPresentTransforms = new HashSet<Transform>();
        for (int i = 0; i < _myTransform.childCount; i++)
        {
            _initiallyPresentTransforms.Add(_myTransform.GetChild(i));
        }
    }

    void FixedUpdate()
    {
        AdjustTransform();
        RaycastForNewTarget();
    }

    private HashSet<Transform> _initiallyPresentTransforms = new HashSet<Transform>();

    private void OnDespawned()
    {
        StopCoroutine("DamageTick");
        if (ParentToMe)
        {
            // Walks backward so children leaving the hierarchy during despawn do not shift the
            // indices still to visit.
            for (int i = MyTransform.childCount - 1; i >= 0; i--)
            {
                var child = MyTransform.GetChild(i);
                if (!_initiallyPresentTransforms.Contains(child))
                {
                    Pool.Instance.Despawn(MyTransform.GetChild(i), true);
                }
            }
        }
    }

    public override void SetDamageModifier(float damageModifier)
    {
        WeaponDamageModifier = damageModifier;
    }

    private void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawCircleCastAll(transform, CircleCastRadius, MaximumBeamLength);
    }

    private void RaycastForNewTarget()
    {
        var targetPosition = (Vector2)_myTransform.position;
        SourcePosition = targetPosition;
        var dir = _myRight;
        //StageOne - Environmental collision. Passthrough colliders will no longer serve as a blocking node

        bool oldValQueriesHitTriggers = Physics2D.queriesHitTriggers;
        Physics2D.queriesHitTriggers = false; //We only want to check for physical collisions against non-triggers

        int overlapCount = Physics2D.CircleCastNonAlloc(_myTransform.position, CircleCastRadius, dir, _preAllocatedRaycastHitArray, MaximumBeamLength, CastLayerMask);
        Physics2D.queriesHitTriggers = oldValQueriesHitTriggers;
        _allowedMagnitude = MaximumBeamLength;
        if (IsCollidable)
        {
            // With IsCollidable off, hits are ignored and the beam always uses its full length;
            // CollisionState is then left to the damage coroutine.
            if (overlapCount == 0)
            {
                SetCollisionState(LightningCollisionState.NotColliding);
            }
            else
            {
                bool hasSomethingHit = false;
                for (int i = 0; i < overlapCount; i++)
                {
                    // Hits on the owner or its children never block the beam, and with no owner
                    // every hit counts. As traced here, the first other hit closer than
                    // MaximumBeamLength sets targetPosition and _allowedMagnitude. Later hits
                    // compare against that same point, so they do not replace it.
                    if (Owner == null || !_preAllocatedRaycastHitArray[i].collider.transform.IsChildOf(Owner.ObjectTransform))
                    {
                        var newPosition = (Vector3)_preAllocatedRaycastHitArray[i].point;
                        if (!hasSomethingHit)
                        {
                            targetPosition = newPosition;
                        }

                        var newDirection = targetPosition - SourcePosition;
                        var newMagnitude = newDirection.magnitude;

                        if (newMagnitude < _allowedMagnitude)
                        {
                            _allowedMagnitude = newMagnitude;
                            targetPosition = newPosition;
                            hasSomethingHit = true;
                        }
                    }
                }

                if (hasSomethingHit)
                {
                    OnHitPosition.Invoke(targetPosition);
                }
            }
        }

        // Instant beams jump to the full allowed length. Growing beams add BeamGrowSpeed per
        // second, e.g. 0.1 per 0.02 step at speed 5, and snap back at once when a hit shortens the
        // allowed length.
        if (IsInstant)
        {
            targetPosition = SourcePosition + (Vector2)dir * _allowedMagnitude;
        }
        else
        {
            _currentBeamLength += Time.deltaTime * BeamGrowSpeed;

            if (_currentBeamLength > _allowedMagnitude)
            {
                _currentBeamLength = _allowedMagnitude;
            }

            targetPosition = SourcePosition + (Vector2)dir * _currentBeamLength;
        }

        TargetPosition = targetPosition;

        _currentFixedUpdateCounter++;

        // E.g. SpawnBoltEveryXFixedUpdate 3 with BoltCountPerSpawn 2 spawns two bolts on every
        // third step; a value of 1 or less spawns every step.
        if (_currentFixedUpdateCounter >= SpawnBoltEveryXFixedUpdate)
        {
            for (int i = 0; i < BoltCountPerSpawn; i++)
            {
                SpawnLightning();
            }

            _currentFixedUpdateCounter = 0;
        }
    }

    private IEnumerator DamageTick()
    {
        if (_wfs == null)
        {
            _wfs = new WaitForSeconds(TickInterval);
        }

        if (WaitBeforeDamageTick)
        {
            // This optional delay makes the first damage land one interval after spawning rather
            // than at once.
            yield return _wfs;
        }

        var damagedThisTick = new HashSet<EntityInterface>();
        while (true)
        {
            //Search for enemies that are damageable and in the beam
            damagedThisTick.Clear();
            // The cast reaches past the visible beam by CircleCastOffset, e.g. allowed 4 plus
            // offset 0.5 reaches 4.5, with the same direction and mask.
            var overlapCount = Physics2D.CircleCastNonAlloc(_myTransform.position, CircleCastRadius, _myRight, _preAllocatedColliderArray, _allowedMagnitude + CircleCastOffset, CastLayerMask);
            bool didDamageAnyone = false;
            for (int i = 0; i < overlapCount; i++)
            {
                EntityInterface targetInterface = _preAllocatedColliderArray[i].collider.GetComponentInParent<EntityInterface>();
                // One entity with several colliders in the buffer is damaged only once
                // each tick.
                if (targetInterface != null && targetInterface != Owner && damagedThisTick.Add(targetInterface))
                {
                    IDamageReceiver receiver = targetInterface.DamageReciever;
                    if (receiver != null)
                    {
                        receiver.ChangeHealth(this, -DamagePerTick);
                        didDamageAnyone = true;
                        OnDamagePosition.Invoke(_preAllocatedColliderArray[i].point);
                    }
                }
            }

            // Any hit counts as colliding, including the owner's own colliders, which are skipped
            // for damage; such hits alone report CollidingWithNonDamageable.
            if (overlapCount > 0)
            {
                if (didDamageAnyone)
                {
                    SetCollisionState(LightningCollisionState.CollidingWithDamageable);
                }
                else
                {
                    SetCollisionState(LightningCollisionState.CollidingWithNonDamageable);
                }
            }
            else
            {
                SetCollisionState(LightningCollisionState.NotColliding);
            }

            yield return _wfs;
        }
    }

    private void SpawnLightning()
    {
        // Each bolt is placed at the beam's end and given a random lifetime within
        // MinMaxBoltDuration. When colors are sampled, the tint is set after ForceSetupMaterial so
        // it lands on the bolt's own material.
        Transform boltTransform = Pool.Instance.Spawn(LightningLineRendererPrefab.transform, TargetPosition, Quaternion.identity, null);
        var bolt = boltTransform.GetComponent<LightningLineRenderer>();
        bolt.BoltDuration = UnityEngine.Random.Range(MinMaxBoltDuration.x, MinMaxBoltDuration.y);

        if (UseColorSampler && ColorSampler != null)
        {
            bolt.ForceSetupMaterial();
            bolt.SetColor(ColorSampler.GetRandomColor());
        }

        if (ParentToMe)
        {
            boltTransform.SetParent(MyTransform);
        }

        // Parented bolts are generated in local space so they move with the beam; unparented ones
        // stay in world space where they were drawn.
        bolt.Generate(SourcePosition, TargetPosition, !ParentToMe);
    }
}
