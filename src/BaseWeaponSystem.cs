/*
 * Abstract weapon base that tracks whether the weapon is firing, connects to the owner's stat
 * entity and declares the hooks that subclasses fill in. Initialize finds a StatEntity and passes
 * the parent interface on to the subclass. Activate then feeds the current fire rate and damage
 * values, plus accuracy when the entity has it, into the abstract handlers and subscribes to later
 * changes; Deactivate or Detach removes those subscriptions. While SelfUpdate is set, FixedUpdate
 * drives OnUpdate with the fixed time step. The trigger methods lead to StartShooting and
 * StopShooting, which share the IsShooting setter.
 */
using System.Collections.Generic;

using UnityEngine;

using Belvaren.Data.GameplaySettings;
using StatSystem;

public abstract class BaseWeaponSystem : EquippableItem
{

    #region Public Properties

    [Header("Rotation Properties")]
    public bool AllowShootingBeforeRotated = true;

    public float AllowedRotationDifference = 10f;

    bool _allowAimingBeforeClipDone = true;
    public virtual bool AllowAimingBeforeClipDone
    {
        get
        {
            return _allowAimingBeforeClipDone;
        }
    }

    #endregion

    #region Actions

    public SafeEvent<bool> OnShootingChangedEvent = new SafeEvent<bool>();

    public SafeEvent OnShotFiredEvent = new SafeEvent();

    public SafeEvent<BaseWeaponSystem> OnBecameActiveEvent = new SafeEvent<BaseWeaponSystem>();

    public SafeEvent<BaseWeaponSystem> OnBecameInactiveEvent = new SafeEvent<BaseWeaponSystem>();

    #endregion

    #region System

    [Header("Read-Only")]
    [HideInInspector]
    public bool SelfUpdate = true;

    public bool InfiniteAmmo;

    void FixedUpdate()
    {
        if (SelfUpdate)
        {
            OnUpdate(Time.fixedDeltaTime);
        }
    }

    public abstract bool HasAnyAmmo
    {
        get;
    }

    #endregion

    #region Implements

    [SerializeField]
    protected bool _isShooting;

	public bool IsShooting
	{
		get
		{
			return _isShooting;
		}
		protected set
		{
			// Only a real change is stored and announced, so setting the same value twice raises
			// no event.
			if (_isShooting != value)
			{
				_isShooting = value;
				OnShootingChangedEvent.Invoke(_isShooting);
			}
		}
	}

    /// <summary>
    /// Sets the flag directly and bypasses StartShooting and StopShooting, so any subclass
    /// overrides of those methods do not run.
    /// </summary>
    public void ForceSetIsShooting(bool isShooting)
    {
        IsShooting = isShooting;
    }

    protected bool _initialized;
    protected StatEntity _myStatEntity;
    public bool IsActivated;

    public virtual void Initialize(TargetInterface parentInterface)
    {
        // With a null parent the weapon stays uninitialized and ParentInterface is not set.
        if (parentInterface == null)
        {
            return;
        }

        // A stat entity that was already found is kept; otherwise the parent's
        // DestroyableStatEntity is used first and a StatEntity further up the hierarchy is the
        // fallback.
        if (_myStatEntity == null)
        {
            var entityInterface = parentInterface.AsEntityInterface;
            if (entityInterface != null)
            {
                _myStatEntity = entityInterface.DestroyableStatEntity;
            }
        }

        if (_myStatEntity == null)
        {
            _myStatEntity = GetComponentInParent<StatEntity>();
        }

        _initialized = true;
        ParentInterface = parentInterface;
    }

    public abstract TargetInterface ParentInterface
    {
        set;
    }

    public void Activate()
    {
        // Repeated calls return early, so the listeners are never added twice.
        if (IsActivated)
        {
            return;
        }
        IsActivated = true;
        OnBecameActiveEvent.Invoke(this);
        if (_myStatEntity != null)
        {
            var stat = _myStatEntity.GetStatOfType(StatType.FireRateModifier);
            // The current value is applied at once, passed as both the old and the new value, so
            // the weapon starts with its modifiers instead of waiting for the next change.
            OnFireRateModifierChanged(stat, stat.FinalValue, stat.FinalValue);
            stat.OnFinalValueChanged.AddListener(OnFireRateModifierChanged);

            stat = _myStatEntity.GetStatOfType(StatType.WeaponDamageModifier);
            OnWeaponDamageModifierChanged(stat, stat.FinalValue, stat.FinalValue);
            stat.OnFinalValueChanged.AddListener(OnWeaponDamageModifierChanged);

            // Fire rate and damage are read without a HasStatType check, but accuracy is treated
            // as optional.
            if (_myStatEntity.HasStatType(StatType.Accuracy))
            {
                stat = _myStatEntity.GetStatOfType(StatType.Accuracy);
                OnAccuracyModifierChanged(stat, stat.FinalValue, stat.FinalValue);
                stat.OnFinalValueChanged.AddListener(OnAccuracyModifierChanged);
            }
        }
    }

    public void Deactivate()
    {
        // Unlike a repeated Activate, a repeated Deactivate is logged as an error.
        if (!IsActivated)
        {
            Debug.LogError("Already Deactivated " + gameObject.name, gameObject);
            return;
        }
        IsActivated = false;
        OnBecameInactiveEvent.Invoke(this);
        if (_myStatEntity != null)
        {
            _myStatEntity.GetStatOfType(StatType.FireRateModifier).OnFinalValueChanged.RemoveListener(OnFireRateModifierChanged);
            _myStatEntity.GetStatOfType(StatType.WeaponDamageModifier).OnFinalValueChanged.RemoveListener(OnWeaponDamageModifierChanged);

            if (_myStatEntity.HasStatType(StatType.Accuracy))
            {
                var stat = _myStatEntity.GetStatOfType(StatType.Accuracy);
                stat.OnFinalValueChanged.RemoveListener(OnAccuracyModifierChanged);
            }
        }
    }

    /// <summary>
    /// Called every fixed step while SelfUpdate is set, with Time.fixedDeltaTime.
    /// </summary>
    public abstract void OnUpdate(float deltaTime);

    protected abstract void OnFireRateModifierChanged(NonConsumableStat stat, float oldValue, float newValue);
    protected abstract void OnWeaponDamageModifierChanged(NonConsumableStat stat, float oldValue, float newValue);
    protected abstract void OnAccuracyModifierChanged(NonConsumableStat stat, float oldValue, float newValue);

    public virtual void PressTrigger()
    {
        StartShooting();
    }

    public virtual void ReleaseTrigger()
    {
        StopShooting();
    }

    public abstract void ShootOnce();

    public abstract void UpdateHasAmmo(float[] perTypeFlags);

    public virtual void StartShooting()
    {
        IsShooting = true;
    }

    public virtual void StopShooting()
    {
        IsShooting = false;
    }

    public abstract List<AmmoType> UsedAmmoTypes
    {
        get;
    }

    public void Detach()
    {
        // Clears the flag without raising OnBecameInactiveEvent, unlike Deactivate.
        if (IsActivated)
        {
            IsActivated = false;
        }
        
        if (_myStatEntity == null)
        {
            // This looks only for a DestroyableStatEntity, while Initialize falls back to any
            // StatEntity.
            _myStatEntity = GetComponentInParent<DestroyableStatEntity>();
        }

        if (_myStatEntity == null)
        {
            return;
        }

        // The fire rate, damage and, when present, accuracy listeners are removed here.
        _myStatEntity.GetStatOfType(StatType.FireRateModifier).OnFinalValueChanged.RemoveListener(OnFireRateModifierChanged);
        _myStatEntity.GetStatOfType(StatType.WeaponDamageModifier).OnFinalValueChanged.RemoveListener(OnWeaponDamageModifierChanged);
        if (_myStatEntity.HasStatType(StatType.Accuracy))
        {
            _myStatEntity.GetStatOfType(StatType.Accuracy).OnFinalValueChanged.RemoveListener(OnAccuracyModifierChanged);
        }
    }

    #endregion
}
