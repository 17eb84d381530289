/*
 * Binds an enemy's components behind the EntityInterface base. Cache collects the EnemyEntity,
 * weapon manager, scanner, message client and movement bridge from the object transform, and Setup
 * force-initializes the entity before equipping weapons from an EnemyData definition. OnStart ties
 * the ambushed flag to the representation state and OnStop unties it. A stuck check runs one frame
 * after start and then at most once per second in FixedUpdate, killing the entity when its
 * position lies inside a collider on a layer it collides with.
 */
using System.Collections;
using StatSystem;
using UnityEngine;
using System.Collections.Generic;

public class EnemyInterface : EntityInterface
{
    /// <summary>
    /// Zero until SetFacing is called, and Facing falls back to the base value while it is zero;
    /// SetFacing with a zero vector restores that fallback, since normalizing zero gives zero.
    /// </summary>
    private Vector2 _facing;

    public bool DoCheckOwnershipBeforeInit;

    private Collider2D _overlapCheckCollider;
    private LayerMask _collidingMask;
    private float _lastOverlapCheckTime;
    private const float OVERLAP_CHECK_TIME = 1f;

    private EnemyEntity _enemyEntity;
    private EnemyWeaponSystemManager _weaponSystemManager;

    [HideInInspector]
    public MovementStatBridge MovementBridge;
    [HideInInspector]
    public EnemyRepresentationController EnemyRepresentationController;
    [HideInInspector]
    public EnemyMessageClient MessageClient;

    [Header("Overlap stuc check")]
    public bool DoOverlapStuckCheck = true;
    /// <summary>
    /// Starts at an impossible position so the first overlap check sees a change and runs the
    /// query.
    /// </summary>
    private Vector3 _lastOverlapPosition = new Vector3(float.MinValue, float.MinValue);

    public void SetFacing(Vector2 facing)
    {
        // Facing is a direction (beams and lightning place and cast along it), so it is kept unit length.
        _facing = facing.normalized;
    }

    #region IEntity Properties

    public override Vector3 Facing
    {
        get
        {
            if (_facing == Vector2.zero)
                return base.Facing;

            return _facing;
        }
    }

    public override bool IsInvulnerable
    {
        get
        {
            return _enemyEntity.IsInvulnerable;
        }
    }

    public override bool IsAlive
    {
        get
        {
            // Reports alive when no EnemyEntity was found.
            return _enemyEntity == null || _enemyEntity.IsAlive;
        }
    }

    public override bool IsHidden
    {
        get
        {
            return false;
        }
    }

    public EnemyEntity EnemyEntity
    {
        get
        {
            return _enemyEntity;
        }
    }

    public override DestroyableStatEntity DestroyableStatEntity
    {
        get
        {
            return _enemyEntity;
        }
    }

    public override EntityWeaponSystemManager WeaponSystemManager
    {
        get
        {
            return _weaponSystemManager;
        }
    }

    #endregion IEntity Properties

    #region Monobehaviour messages

    protected override void Cache()
    {
        base.Cache();
        if (DoCheckOwnershipBeforeInit)
        {
            // Walks backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = _subComponents.Count - 1; i >= 0; i--)
            {
                // Climbs from the sub-component up to this transform; any other TargetInterface on
                // the way means the component belongs to a nested target, so it is dropped.
                for (Transform curr = (_subComponents[i] as Component).transform; curr != transform; curr = curr.parent)
                {
                    TargetInterface target = curr.GetComponent<TargetInterface>();
                    if (target != null && target != this)
                    {
                        _subComponents.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        if (DoOverlapStuckCheck)
        {
            // Layers this layer collides with, minus its own: a layer 8 that collides with layers
            // 0 and 8 gives a mask of only layer 0, so enemies sharing the layer never count as
            // overlap.
            _collidingMask = Physics2D.GetLayerCollisionMask(ObjectTransform.gameObject.layer) & ~(1 << ObjectTransform.gameObject.layer);
        }

        _enemyEntity = ObjectTransform.GetComponent<EnemyEntity>();
        _weaponSystemManager = ObjectTransform.GetComponent<EnemyWeaponSystemManager>();
        ScannerManager = ObjectTransform.GetComponentInChildren<ScannerManager>();
        EnemyRepresentationController = EntityRepresentationController as EnemyRepresentationController;
        MessageClient = ObjectTransform.GetComponentInChildren<EnemyMessageClient>();
        MovementBridge = ObjectTransform.GetComponentInChildren<MovementStatBridge>();
    }

    protected override void Setup()
    {
        base.Setup();
        // The entity is initialized before SetupPrefab so it is ready when weapons are spawned and
        // equipped.
        _enemyEntity.ForceInitialize();

        SetupPrefab();
    }

    protected override void OnStart()
    {
        base.OnStart();

        _enemyEntity.OnIsAmbushedChanged.AddListener(OnAmbushedChangedListener);
        // The coroutine waits one frame before running its first check.
        StartCoroutine("DoOverlapCheckAfterFrame");
    }

    private IEnumerator DoOverlapCheckAfterFrame()
    {
        yield return null;
        DoOverlapCheck();
        yield break;
    }

    void FixedUpdate()
    {
        // Skipped while timeScale is zero; otherwise a check runs once OVERLAP_CHECK_TIME of game
        // time has passed since the last one.
        if (DoOverlapStuckCheck && Time.timeScale > 0 && Time.time - _lastOverlapCheckTime >= OVERLAP_CHECK_TIME)
        {
            DoOverlapCheck();
        }
    }

    void DoOverlapCheck()
    {
        Vector3 currentPosition = Position;
        // The physics query runs only if the entity moved since the last query; a stationary
        // entity still refreshes the timer below.
        if ((_lastOverlapPosition - currentPosition).sqrMagnitude > 0)
        {
            _lastOverlapPosition = currentPosition;
            // Triggers are excluded for this one query so trigger volumes don't count as being
            // stuck, then the global setting is restored for other code.
            bool queryState = Physics2D.queriesHitTriggers;
            Physics2D.queriesHitTriggers = false;
            _overlapCheckCollider = Physics2D.OverlapPoint(currentPosition, _collidingMask);
            Physics2D.queriesHitTriggers = queryState;
            if (_overlapCheckCollider != null)
            {
                Debug.LogError("OVERLAP DETECTED FOR ENTITY :: " + name + " at position " + Position.ToString("0.00"), this);
                // An entity found inside a blocking collider is killed rather than left in place.
                DestroyableStatEntity.Die();
            }
        }
        _lastOverlapCheckTime = Time.time;
    }

    protected override void OnStop()
    {
        base.OnStop();

        // Removes the listener added in OnStart so a stopped enemy no longer switches
        // representation.
        _enemyEntity.OnIsAmbushedChanged.RemoveListener(OnAmbushedChangedListener);
    }

    #endregion Monobehaviour messages

    protected virtual void SetupPrefab()
    {
        // Only an EnemyData definition equips weapons here; any other data type skips weapon
        // setup.
        EnemyData enemyDefinition = DefaultEntityData as EnemyData;
        if (enemyDefinition != null)
            enemyDefinition.SpawnAndEquipWeapons(this);
    }

    #region Listeners

    private void OnAmbushedChangedListener(bool value)
    {
        if (value)
            EnemyRepresentationController.SetAmbushedState();
        else
            EnemyRepresentationController.SetDefaultState();
    }

    #endregion Listeners
}
