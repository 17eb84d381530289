/*
 * Holds shared state and events for a firing point whose shooting logic lives in subclasses.
 * FixedUpdate forwards the fixed timestep to OnUpdate while SelfUpdate is true; otherwise an
 * external driver must call OnUpdate. StartShooting, StopShooting and ShootOnce all go through
 * IsShooting, whose setter raises OnStartShooting or OnStopShooting only when the value changes.
 * Subclasses call ShotFired to raise OnShotFired. The damage and fire-rate modifiers are stored
 * here, and damage changes reach subclasses through OnWeaponDamageModifierChanged.
 */
using UnityEngine;

public abstract class FiringPointBase : MonoBehaviour
{
    [Header("Assign only if constant")]
    public TargetInterface ParentInterface;
    [HideInInspector] public int Depth;
    public int MaxDepth;

    /// <summary>
    /// Name of the message that subclasses broadcast to newly spawned shot objects, with the firing
    /// point as the argument.
    /// </summary>
    protected const string SETUP_MESSAGE_NAME = ("AfterShotFired");

    protected Transform _myTransform;

    [Header("Read-Only")]
    [SerializeField] public bool _IsShooting;
    public bool HasAmmo;

    [Header("Common Properties")]
    public float DelayBeforeFirstFire;
    protected float _delayBeforeFirstShotRemaining;

    [Header("Firing Type")]
    public AmmoType AmmoType;
    public abstract float AmmoSpentPerShot { get; }

    /// <summary>
    /// When false, FixedUpdate skips OnUpdate, and whoever owns this firing point must call
    /// OnUpdate with its own delta.
    /// </summary>
    [HideInInspector] public bool SelfUpdate = true;
    private float _weaponDamageModifier = 1f;
    private float _fireRateModifier = 1f;
    protected float _updateTimeTotal;
    protected bool _shootOnce;

    #region Events
    public SafeEvent<FiringPointBase> OnShotFired = new SafeEvent<FiringPointBase>();
    public SafeEvent<FiringPointBase> OnStartShooting = new SafeEvent<FiringPointBase>();
    public SafeEvent<FiringPointBase> OnStopShooting = new SafeEvent<FiringPointBase>();
    #endregion

    #region Properties
    public virtual bool IsShooting
    {
        get { return _IsShooting; }
        set
        {
            // Setting the same value twice raises nothing, so listeners see start and stop notices
            // that strictly alternate.
            if (_IsShooting != value)
            {
                _IsShooting = value;
                if (_IsShooting)
                {
                    OnStartShooting.Invoke(this);
                }
                else
                {
                    OnStopShooting.Invoke(this);
                }
            }
        }
    }
    public float WeaponDamageModifier
    {
        get { return _weaponDamageModifier; }
        set
        {
            _weaponDamageModifier = value;
            OnWeaponDamageModifierChanged();
        }
    }
    public float FireRateModifier
    {
        get { return _fireRateModifier; }
        set
        {
            _fireRateModifier = value;
        }
    }
    /// <summary>
    /// Delay multiplier derived from the rate: a FireRateModifier of 2 gives 0.5, halving delays; 0
    /// gives float infinity rather than an exception.
    /// </summary>
    public float FireDelayFactor { get { return 1f/FireRateModifier; } }
    #endregion Properties

    protected virtual void OnWeaponDamageModifierChanged()
    {

    }

    protected virtual void Awake()
    {
        _myTransform = transform;
    }

    protected void ShotFired()
    {
        OnShotFired.Invoke(this);
    }

    void FixedUpdate()
    {
        if (SelfUpdate)
        {
            OnUpdate(Time.fixedDeltaTime);
        }
    }

    public virtual void OnUpdate(float deltaTime)
    {
        _updateTimeTotal += deltaTime;
    }

    /// <summary>
    /// Each call rearms the first-shot delay, so a restart waits DelayBeforeFirstFire again.
    /// </summary>
    public virtual void StartShooting()
    {
        _delayBeforeFirstShotRemaining = DelayBeforeFirstFire;
        IsShooting = true;
    }

    public virtual void StopShooting()
    {
        IsShooting = false;
    }

    [ContextMenu("Fire Single")]
    public virtual void ShootOnce()
    {
        _shootOnce = true;
        IsShooting = true;
    }

    /// <summary>
    /// True when a full shot's worth remains: with AmmoSpentPerShot at 3, ammo 3 gives true and 2.9
    /// gives false.
    /// </summary>
    public void UpdateHasAmmo(float ammo)
    {
        HasAmmo = ammo >= AmmoSpentPerShot;
    }
}
