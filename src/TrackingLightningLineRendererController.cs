/*
 * A lightning weapon that follows its owner each physics step and tracks damage receivers inside
 * its trigger area. It draws pooled bolts to the receivers it can reach and damages them on a
 * fixed tick. Trigger enter and exit maintain CachedEntities and a per-receiver collider count.
 * Every SpawnBoltEveryXFixedUpdate steps, RaycastForNewTarget casts toward each cached receiver
 * and keeps those hit first in RaycastedEntities. It then spawns bolts to up to MaxTargets of
 * them, or draws a bolt along the facing when none are reachable. DamageTick, started on spawn and
 * stopped on despawn, damages up to MaxTargets of RaycastedEntities in the order TrackingType
 * picks. AdjustTransform relies on offsets that Setup records from the owner's pose.
 */
using Pathfinding.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TrackingLightningLineRendererController : DamageCarrier {

    [Header("Targeting")]
    public TrackingLightningType TrackingType;
    /// <summary>
    /// Sized to MaxTargets in Awake, so the fallback cast sees at most MaxTargets hits.
    /// </summary>
    RaycastHit2D[] _preallocatedHits;

    [Header("Parenting")]
    public bool ParentToMe;
    /// <summary>
    /// Physics steps since the last bolt cycle; reset on spawn and after each cycle.
    /// </summary>
    int _currentFixedUpdateCounter;

    [Header("Bolt Properties")]
    public GameObject LightningLineRendererPrefab;
    public bool UseColorSampler;
    public ColorSampler ColorSampler;
    [HideInInspector] public Vector2 SourcePosition;
    [HideInInspector] public Vector2 TargetPosition;

    Transform _myTransform;

    [Header("Bolt Spawning")]
    public int SpawnBoltEveryXFixedUpdate = 1;
    public int BoltCountPerSpawn = 1;
    public Vector2 MinMaxBoltDuration = new Vector2(0.1f, 0.5f);
    public List<IDamageReceiver> CachedEntities = new List<IDamageReceiver>();
    /// <summary>
    /// Colliders per receiver inside the trigger, so a receiver with several colliders stays cached
    /// until its last one exits.
    /// </summary>
    Dictionary<IDamageReceiver, int> _colliderCounts = new Dictionary<IDamageReceiver, int>();
    /// <summary>
    /// Subset of CachedEntities with a clear cast path this cycle; rebuilt every cycle.
    /// </summary>
    public List<IDamageReceiver> RaycastedEntities = new List<IDamageReceiver>();

    public int MaxTargets = 3;
    [Header("Damage Properties")]
    public bool WaitBeforeDamageTick;
    public float BaseDamagePerTick = 1f;
    /// <summary>
    /// Read only when DamageTick first caches its WaitForSeconds.
    /// </summary>
    public float TickInterval = 0.5f;
    WaitForSeconds _wfs;
    [HideInInspector] public float WeaponDamageModifier;
    /// <summary>
    /// Set only on spawn: a tick damage of 2 with a 0.5 s interval gives 4.
    /// </summary>
    public float DEBUG_DAMAGEPERSECOND;

    [Header("Physics")]
    public LayerMask CastLayerMask = -5;
    public float CircleCastOffset = 0.5f;
    float _allowedMagnitude;
    float _positionOffset;
    Quaternion _rotationOffset;

    [Header("Beam Properties")]
    public float MaximumBeamLength = 10f;
    public float CircleCastRadius = 0.5f;

    Rigidbody2D _myRigidbody;
    public Transform MyTransform { get { if (_myTransform == null) { _myTransform = transform; } return _myTransform; } }
    /// <summary>
    /// The modifier is 0 until SetDamageModifier runs, so damage starts at zero; base 1 with
    /// modifier 1.5 gives 1.5 per tick.
    /// </summary>
    public float DamagePerTick { get { return BaseDamagePerTick * WeaponDamageModifier; } }

    void Awake()
    {
        _myTransform = transform;
        _myRigidbody = GetComponent<Rigidbody2D>();

        // Reallocated only when the length differs from MaxTargets at Awake; later changes to
        // MaxTargets do not resize it.
        if (_preallocatedHits == null || _preallocatedHits.Length != MaxTargets)
        {
            _preallocatedHits = new RaycastHit2D[MaxTargets];
        }
    }

    void AdjustTransform()
    {
        // Keeps the carrier at the recorded distance from the owner, scaled along the owner's
        // facing vector.
        Vector2 newPosition = Owner.Position + (_positionOffset * Owner.Facing);
        _myRigidbody.position = newPosition;

        // Rotation is the owner's facing angle plus the angle offset from Setup, written to the
        // rigidbody as z degrees.
        Quaternion newRotation = _rotationOffset * Quaternion.Euler(0f, 0f, Owner.Facing.ToAngleDegrees());
        _myRigidbody.rotation = newRotation.eulerAngles.z;
    }

    void FixedUpdate()
    {
        AdjustTransform();
        RaycastForNewTarget();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        IDamageReceiver receiver = collider.GetComponentInParent<IDamageReceiver>();
        if (receiver != null)
        {
            int count;
            // TryGetValue leaves count at 0 for a new receiver, so its first collider stores 1.
            _colliderCounts.TryGetValue(receiver, out count);
            _colliderCounts[receiver] = count + 1;
            if (!CachedEntities.Contains(receiver))
            {
                CachedEntities.Add(receiver);
            }
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        IDamageReceiver receiver = collider.GetComponentInParent<IDamageReceiver>();
        if (receiver != null)
        {
            int count;
            _colliderCounts.TryGetValue(receiver, out count);
            // Only the last collider to exit removes the receiver from the cache.
            if (count > 1)
            {
                _colliderCounts[receiver] = count - 1;
            }
            else
            {
                _colliderCounts.Remove(receiver);
                if (CachedEntities.Contains(receiver))
                {
                    CachedEntities.Remove(receiver);
                }
            }
        }
    }

    void OnDisable()
    {
        // Cleared on disable so a pooled reuse starts with no stale targets.
        CachedEntities.Clear();
        _colliderCounts.Clear();
        RaycastedEntities.Clear();
    }

    void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawCircleCastAll(transform, CircleCastRadius, MaximumBeamLength);
    }

    void OnSpawned()
    {
        DEBUG_DAMAGEPERSECOND = DamagePerTick / TickInterval;

        _currentFixedUpdateCounter = 0;
        // Started by name so OnDespawned can stop it by name.
        StartCoroutine("DamageTick");
    }

    void OnDespawned()
    {
        StopCoroutine("DamageTick");
        // Returns bolts parented here to the pool, walking children from the last index.
        if (ParentToMe)
        {
            for (int i = MyTransform.childCount - 1; i >= 0 ; i--)
            {
                if (MyTransform.GetChild(i).GetComponent<LightningLineRenderer>() != null)
                {
                    Utilities.Pool.Instance.Despawn(MyTransform.GetChild(i), true);
                }
            }
        }
    }

    #region IDamageCarrier
    public override void Setup(TargetInterface owner, IDamageCarrier parent)
    {
        // Records distance and angle relative to the owner so AdjustTransform can reproduce them:
        // a carrier at 30° with the owner facing 0° gives a 30° offset.
        _positionOffset = (_myTransform.position - owner.Position).magnitude;
        float diff = _myTransform.rotation.eulerAngles.z - owner.Facing.ToAngleDegrees();
        _rotationOffset = Quaternion.Euler(0f, 0f, diff);
        base.Setup(owner, parent);
    }

    public override void SetDamageModifier(float damageModifier)
    {
        WeaponDamageModifier = damageModifier;
    }
    #endregion IDamageCarrier

    void ExecuteSpawnLightning()
    {
        // FirstEntry and LastEntry walk the list from either end, skipping inactive receivers
        // without counting them, and stop after MaxTargets; each target gets BoltCountPerSpawn
        // bolts.
        if (TrackingType == TrackingLightningType.FirstEntry)
        {
            int validCounter = 0;
            for (int i = 0; i < RaycastedEntities.Count; i++)
            {
                IDamageReceiver receiver = RaycastedEntities[i];
                if (receiver.Owner.ObjectTransform.gameObject.activeInHierarchy && validCounter < MaxTargets)
                {
                    validCounter = validCounter + 1;

                    Vector3 targetPosition = receiver.Owner.ObjectTransform.position;
                    for (int j = 0; j < BoltCountPerSpawn; j++)
                    {
                        SpawnLightning(MyTransform.position, targetPosition);
                    }
                }
            }
        }
        else if (TrackingType == TrackingLightningType.LastEntry)
        {
            int validCounter = 0;
            for (int i = RaycastedEntities.Count - 1; i >= 0; i--)
            {
                IDamageReceiver receiver = RaycastedEntities[i];
                if (receiver.Owner.ObjectTransform.gameObject.activeInHierarchy && validCounter < MaxTargets)
                {
                    validCounter = validCounter + 1;

                    Vector3 targetPosition = receiver.Owner.ObjectTransform.position;
                    for (int j = 0; j < BoltCountPerSpawn; j++)
                    {
                        SpawnLightning(MyTransform.position, targetPosition);
                    }
                }
            }
        }
        else if (TrackingType == TrackingLightningType.SortByDistance)
        {
            // Inactive receivers are removed first, then the list is sorted nearest first so the
            // closest MaxTargets get bolts.
            for (int i = RaycastedEntities.Count - 1; i >= 0; i--)
            {
                IDamageReceiver receiver = RaycastedEntities[i];
                if (!receiver.Owner.ObjectTransform.gameObject.activeInHierarchy)
                {
                    RaycastedEntities.Remove(receiver);
                }
            }

            RaycastedEntities.Sort(SortByDistance);

            int validCounter = 0;
            for (int i = 0; i < RaycastedEntities.Count; i++)
            {
                if (validCounter < MaxTargets)
                {
                    validCounter = validCounter + 1;

                    Vector3 targetPosition = RaycastedEntities[i].Owner.ObjectTransform.position;
                    for (int j = 0; j < BoltCountPerSpawn; j++)
                    {
                        SpawnLightning(MyTransform.position, targetPosition);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares squared distances to this transform, which keeps the order without square roots.
    /// </summary>
    int SortByDistance(IDamageReceiver e1, IDamageReceiver e2)
    {
        float distance1 = (MyTransform.position - e1.Owner.ObjectTransform.position).sqrMagnitude;
        float distance2 = (MyTransform.position - e2.Owner.ObjectTransform.position).sqrMagnitude;
        if (distance1 < distance2)
        {
            return -1;
        }

        return 1;
    }

    void RaycastForNewTarget()
    {
        _currentFixedUpdateCounter++;
        // A cycle runs once the counter reaches the interval, so a value of 0 or 1 makes every
        // step a cycle.
        if (_currentFixedUpdateCounter >= SpawnBoltEveryXFixedUpdate)
        {
            // Inactive receivers leave both the cache and the count table before any cast.
            for (int i = CachedEntities.Count - 1; i >= 0; i--)
            {
                IDamageReceiver e = CachedEntities[i];
                if (!e.Owner.ObjectTransform.gameObject.activeInHierarchy)
                {
                    CachedEntities.Remove(e);
                    _colliderCounts.Remove(e);
                }
            }

            // Rebuilt every cycle, so DamageTick hits only receivers that passed the latest cast.
            RaycastedEntities.Clear();
            if (CachedEntities.Count > 0)
            {
                for (int i = 0; i < CachedEntities.Count; i++)
                {
                    IDamageReceiver d = CachedEntities[i];
                    Vector3 target = d.Owner.ObjectTransform.position;
                    Vector3 direction = (target - _myTransform.position).normalized;
                    RaycastHit2D raycast = Physics2D.CircleCast(_myTransform.position, CircleCastRadius, direction, MaximumBeamLength, CastLayerMask);
                    // A receiver counts as reachable only when the first collider the cast hits
                    // belongs to it; anything nearer on CastLayerMask, or a distance beyond
                    // MaximumBeamLength, excludes it.
                    if (raycast.collider != null && raycast.collider.GetComponentInParent<IDamageReceiver>() == d)
                    {
                        RaycastedEntities.Add(d);
                    }
                }
            }

            if (RaycastedEntities.Count > 0)
            {
                ExecuteSpawnLightning();
            }
            else
            {
                // With no reachable target, an idle bolt runs along the right axis, cut at the
                // nearest solid hit: length 10 with a wall 4 units away gives a 4-unit bolt.
                Vector2 target = _myTransform.position;
                SourcePosition = target;

                int hitCount = Physics2D.CircleCastNonAlloc(_myTransform.position, CircleCastRadius, _myTransform.right, _preallocatedHits, MaximumBeamLength, CastLayerMask);
                _allowedMagnitude = MaximumBeamLength;
                for (int i = 0; i < hitCount; i++)
                {
                    // Trigger colliders are skipped so other trigger volumes do not shorten the
                    // bolt.
                    if (!_preallocatedHits[i].collider.isTrigger)
                    {
                        target = _preallocatedHits[i].point;

                        Vector2 length = target - SourcePosition;
                        _allowedMagnitude = Mathf.Min(length.magnitude, _allowedMagnitude);
                    }
                }
                target = SourcePosition + ((Vector2)_myTransform.right * _allowedMagnitude);
                for (int j = 0; j < BoltCountPerSpawn; j++)
                {
                    SpawnLightning(MyTransform.position, target);
                }
            }

            _currentFixedUpdateCounter = 0;
        }
    }

    IEnumerator DamageTick()
    {
        if (_wfs == null)
        {
            _wfs = new WaitForSeconds(TickInterval);
        }

        // With this set, the first hit waits one interval; otherwise damage lands right after
        // spawn.
        if (WaitBeforeDamageTick)
        {
            yield return _wfs;
        }

        while (true)
        {
            // An alias, not a copy, so the sort below also reorders RaycastedEntities for the next
            // bolt cycle.
            List<IDamageReceiver> entityList = RaycastedEntities;
            if (TrackingType == TrackingLightningType.FirstEntry)
            {
                int validCounter = 0;
                for (int i = 0; i < entityList.Count; i++)
                {
                    if (validCounter < MaxTargets)
                    {
                        IDamageReceiver receiver = entityList[i];
                        // Negative amount: with DamagePerTick 2, each tick asks the receiver to
                        // lower health by 2.
                        receiver.ChangeHealth(this, -DamagePerTick);
                        validCounter = validCounter + 1;
                    }
                }
            }
            else if (TrackingType == TrackingLightningType.LastEntry)
            {
                int validCounter = 0;
                for (int i = entityList.Count - 1; i >= 0; i--)
                {
                    if (validCounter < MaxTargets)
                    {
                        IDamageReceiver receiver = entityList[i];
                        receiver.ChangeHealth(this, -DamagePerTick);
                        validCounter = validCounter + 1;
                    }
                }
            }
            else if (TrackingType == TrackingLightningType.SortByDistance)
            {
                entityList.Sort(SortByDistance);

                int validCounter = 0;
                for (int i = 0; i < entityList.Count; i++)
                {
                    if (validCounter < MaxTargets)
                    {
                        IDamageReceiver receiver = entityList[i];
                        receiver.ChangeHealth(this, -DamagePerTick);
                        validCounter = validCounter + 1;
                    }
                }
            }
            yield return _wfs;
        }
    }

    void SpawnLightning(Vector3 source, Vector3 target)
    {
        Transform spawned = Utilities.Pool.Instance.Spawn(LightningLineRendererPrefab.transform, source, Quaternion.identity);
        LightningLineRenderer lightning = spawned.GetComponent<LightningLineRenderer>();
        // Each bolt's lifetime is drawn at random between the x and y of MinMaxBoltDuration.
        lightning.BoltDuration = Random.Range(MinMaxBoltDuration.x, MinMaxBoltDuration.y);
        if (UseColorSampler && ColorSampler != null)
        {
            // The material is set up before the sampled color is applied.
            lightning.ForceSetupMaterial();
            lightning.SetColor(ColorSampler.GetRandomColor());
        }

        // Parented bolts move with this carrier and are returned to the pool in OnDespawned; the
        // same flag also sets Generate's last argument.
        if (ParentToMe)
        {
            spawned.SetParent(MyTransform);
        }
        lightning.Generate(source, target, !ParentToMe);
    }
}
