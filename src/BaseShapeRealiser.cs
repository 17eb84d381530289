/*
 * Fires a shape definition over time. Setup stores the bullet pool, shape, owner and parent, and
 * starts a local clock. Each OnUpdate moves that clock forward and asks the shape for the fire
 * parameters falling between the last check and now, both measured from burst start. It hands them
 * to the subclass's Fire, then returns to Waiting once the shape reports done. With
 * SetSelfUpdate(true), Unity's Update drives OnUpdate itself and raises the done event when the
 * shape finishes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Utilities;

public abstract class BaseShapeRealiser : MonoBehaviour
{
    public enum FiringStatus
    {
        Firing,
        Waiting,
    }

    /// <summary>
    /// Starts as Waiting, so OnUpdate only moves the clock until Status is set to Firing.
    /// </summary>
    protected FiringStatus _status = FiringStatus.Waiting;
    public SafeEvent OnShotFired;

    protected Transform _transform;
    /// <summary>
    /// Both times are on the _localTime clock; the shape sees the window [_lastBurstCheckTime -
    /// _burstStartTime, now - _burstStartTime).
    /// </summary>
    protected float _burstStartTime;
    protected float _lastBurstCheckTime;

    protected BulletFactory.BulletPool _pool;
    protected BaseFiringShapeDefinition _firingShape;
    protected TargetInterface _targetInterface;
    protected IDamageCarrier _parent;
    protected float _damageModifier;

    private float m_spreadAngle;
    private SafeEvent<BaseShapeRealiser> _onSelfDone = new SafeEvent<BaseShapeRealiser>();

    protected float _localTime = 0f;

    /// <summary>
    /// Kept so OnDisable can remove the same listener that SetSelfUpdate added; a second call with
    /// another callback adds a second listener, but only the latest is remembered here.
    /// </summary>
    private System.Action<BaseShapeRealiser> _onDone = null;

    private bool _selfUpdate = false;

    public void SetSelfUpdate(bool value, Action<BaseShapeRealiser> onDone = null)
    {
        _onDone = onDone;

        this._selfUpdate = value;
        if(value)
        {
            Status = FiringStatus.Firing;
        }

        if(onDone != null)
        {
            _onSelfDone.AddListener(onDone);
        }
    }


    private void OnDisable()
    {
        if(_onDone != null)
        {
            _onSelfDone.RemoveListener(_onDone);
        }
        _onDone = null;
    }

    public Transform MyTransform { get { return this._transform; } }

    public virtual BulletFactory.BulletPool Pool
    {
        get
        {
            return _pool;
        }
        set { this._pool = value; }
    }

    public FiringStatus Status 
    {
        get { return _status; }
        set
        {
            // Only a change from Waiting to Firing resets the burst window; OnUpdate reassigns
            // Firing every frame, and this guard keeps that from restarting the burst.
            if(value == FiringStatus.Firing && _status != FiringStatus.Firing)
            {
                this._burstStartTime = this._lastBurstCheckTime = this._localTime;
            }
            _status = value;
        } 
    }

    /// <summary>
    /// Reading this has a side effect: the first read after IsFirstBullet is set returns 0 and
    /// clears the flag, and later reads return the configured spread.
    /// </summary>
    protected float _spreadAngle
    {
        get
        {
            if(IsFirstBullet)
            {
                IsFirstBullet = false; 
                return 0f;
            }
            return m_spreadAngle;
        }
    }

    public bool IsFirstBullet { get; set; }

    public float SpreadAngle
    {
        get { return m_spreadAngle; }
        set
        {
            m_spreadAngle = value;
        }
    }

    public float DamageModifier
    {
        get { return _damageModifier; }
        set { _damageModifier = value; }
    }

    public void Setup(BulletFactory.BulletPool pool, BaseFiringShapeDefinition shape, TargetInterface owner, ComponentWeaponSystem ownerWS, IDamageCarrier parent = null)
    {
        this._transform = transform;
        this.Pool = pool;
        this._firingShape = shape;
        this._targetInterface = owner;
        this._parent = parent;
        // Seeds the clock from game time; after this it advances only by the deltaTime given to
        // OnUpdate.
        this._localTime = Time.time;
        if(ownerWS != null)
        {
            // The weapon system's own event is reused, so its listeners hear shots from this
            // realiser; without one a private event keeps OnShotFired non-null.
            this.OnShotFired = ownerWS.OnShotFiredEvent;
        }
        else
        {
            this.OnShotFired = new SafeEvent();
        }
    }

    void Update()
    {
        // Short-circuit means OnUpdate runs here only during self update; the first Waiting result
        // turns self update off, so the done event fires once per run.
        if(_selfUpdate && OnUpdate(Time.deltaTime) == FiringStatus.Waiting)
        {
            this._selfUpdate = false;
            this._onSelfDone.Invoke(this);
        }
    }

    public virtual FiringStatus OnUpdate(float deltaTime)
    {
        _localTime += deltaTime;
        if(Status == FiringStatus.Waiting)
        {
            return Status;
        }

        float time = _localTime;
        bool done = false;
        // Example: burst started at 10, last check 10.2, now 10.25 gives the window [0.2, 0.25); a
        // shot at 0.2 fires now, one at 0.25 on a later frame.
        List<FireParameter> fps = _firingShape.GetFireParameters(this._lastBurstCheckTime - this._burstStartTime, time - this._burstStartTime, out done);
        Fire(fps, _damageModifier);
        // Advancing the lower bound after firing keeps the next window from including the same
        // shots again.
        _lastBurstCheckTime = time;
        Status = done ? FiringStatus.Waiting : FiringStatus.Firing;
        return Status;
    }

    public abstract void Fire(List<FireParameter> fps, float damageModifier);
}
