/*
 * Weapon built from a WeaponDefinition plus a list of WeaponComponent modifiers, which fires
 * through a shape realiser component. Setting Definition respawns the muzzle prefab, replaces the
 * realiser and marks the components dirty. The next OnUpdate then runs RefreshModifiers, which
 * rebuilds the spread modifiers, the firing shape and the bullet pool. Each OnUpdate advances a
 * local clock and lets the realiser fire. While the realiser waits, the weapon counts down and
 * releases clips (Clipping); once no clips remain, it waits ReloadTime before ReloadClip refills
 * them (Reloading). Charging weapons derive ChargeFactor from the time shooting started and use it
 * to scale spread, clip size and damage.
 */
using System.Collections.Generic;
using UnityEngine;

using Belvaren.Data.GameplaySettings;
using StatSystem;
using Utilities;

public class ComponentWeaponSystem : BaseWeaponSystem
{
    /// <summary>
    /// Components assigned in the editor; the two-argument Initialize adds them to the live list
    /// before the definition is set.
    /// </summary>
    public WeaponComponent[] EDIT_TIME_COMPONENTS;

    #region Definitions

    [Header("Read-only")]
    WeaponSystemState _currentSystemState;

    public enum WeaponSystemState
    {
        Bursting = 0,
        Clipping = 1,
        Reloading = 2,
        Charging = 3,
    }

    public WeaponSystemState CurrentSystemState
    {
        get
        {
            return _currentSystemState;
        }
        set
        {
            // OnUpdate assigns the state on every step, so this guard keeps OnStateChanged limited
            // to real changes, reported as previous and new state.
            if (_currentSystemState != value)
            {
                WeaponSystemState prevState = _currentSystemState;
                _currentSystemState = value;
                OnStateChanged.Invoke(prevState, _currentSystemState);
            }
        }
    }

    #endregion

    Transform _myTransform;
    public Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
            {
                // The Transform is looked up on first use and then cached.
                _myTransform = transform;
            }
            return _myTransform;
        }
    }

    #region Events

    public SafeEvent<WeaponSystemState, WeaponSystemState> OnStateChanged = new SafeEvent<WeaponSystemState, WeaponSystemState>();

    public SafeEvent<ComponentWeaponSystem> OnStartCharging = new SafeEvent<ComponentWeaponSystem>();

    public SafeEvent<ComponentWeaponSystem, float> OnEndCharging = new SafeEvent<ComponentWeaponSystem, float>();

    public SafeEvent<ComponentWeaponSystem> OnMaxCharged = new SafeEvent<ComponentWeaponSystem>();

    #endregion

    #region Properties
    private WeaponDefinition _definition;
    public WeaponDefinition Definition
    {
        get
        {
            return _definition;
        }
        set
        {
            if (_definition != value)
            {
                // Shooting is stopped around the swap, which sets the realiser back to Waiting,
                // and restarted afterwards, which resets _startShootingTime. Modifiers are not
                // rebuilt here but on the next OnUpdate, through the dirty flag.
                bool shooting = IsShooting;
                StopShooting();
                _definition = value;
                RefreshDefinitionInstantiation();
                _areComponentsDirty = true;
                if (shooting)
                {
                    StartShooting();
                }
            }
        }
    }

    public float ReloadTime
    {
		get
		{
			// The refill delay is the inverse of the component-adjusted fire rate times the stat
			// modifier. For example, a fire rate of 2 with a modifier of 1.5 gives 1/3, about 0.33
			// s. A product of zero or less gives infinity, so the reload wait is never met.
			float sum = FireRate * _fireRateModifier;
			if (sum <= 0)
			{
				return float.PositiveInfinity;
			}
			return 1f / sum;
		}
    }

    public float CurrentReloadTime
    {
        get
        {
            // While no reload is running, _startReloadTime is -1, so this then reads as local time
            // plus one.
            return _localTime - _startReloadTime;
        }
    }

    /// <summary>
    /// <para> How long the <see cref="ComponentWeaponSystem"/> has been "on", or else in other words, how
    /// long has it been since <see cref="StartShooting"/> is called. </para>
    /// </summary>
    public float TimeParameter
    {
        get
        {
            // Dividing by the manager's FiringTimeBase makes the curves sample in units of that
            // base; for example, 3 s with a base of 2 gives 1.5.
            return (Time.time - _startShootingTime) / WeaponComponentManager.Instance.FiringTimeBase;
        }
    }

    private List<WeaponComponent> _components = new List<WeaponComponent>();
    public List<WeaponComponent> Components
    {
        get
        {
            // Returns a copy, so changes made by callers do not reach the live list;
            // AddWeaponComponent and RemoveWeaponComponent change it and also mark it dirty.
            return new List<WeaponComponent>(_components);
        }
    }

    public float SpreadAngle
    {
        get
        {
            // The base spread curve is combined by the manager with the sorted component spread
            // mods and then scaled by the charge curve.
            float sum = WeaponComponentManager.CalculateResult(WeaponComponentManager.StatType.Spread, TimeParameter, Definition.SpreadAngle.Evaluate(TimeParameter), _spreadAngleMods);
            if (DoCharging)
            {
                sum *= Definition.Charge.SpreadAngleModifierOverCharge.Evaluate(ChargeFactor);
            }
            // A non-zero accuracy stat reshapes the spread through GameplaySettings. When the
            // spread is already about zero, GetAccuracy is called only for a negative modifier.
            if (_spreadAngleModifier != 0f)
            {
                if (Mathf.Approximately(sum, 0f))
                {
                    if (_spreadAngleModifier < 0)
                    {
                        sum = GameplaySettings.Instance.GetAccuracy(sum, _spreadAngleModifier);
                    }
                }
                else
                {
                    sum = GameplaySettings.Instance.GetAccuracy(sum, _spreadAngleModifier);
                }
            }
            return sum;
        }
    }

    public int ClipSize
    {
        get
        {
            // The definition's clip size plus each component's added clip size, then scaled by the
            // charge curve and rounded. For example, 6 + 2 with a curve value of 0.5 gives 4.
            int clipSize = Definition.ClipSize;
            if (_components != null)
            {
                for (int i = 0; i < _components.Count; i++)
                {
                    clipSize += _components[i].Modifier.ClipSize;
                }
            }
            if (DoCharging)
            {
                clipSize = Mathf.RoundToInt(clipSize * Definition.Charge.ClipSizeModifierOverCharge.Evaluate(ChargeFactor));
            }
            return clipSize;
        }
    }

    public float FireRate
    {
        get
        {
            // The definition's curve at TimeParameter, multiplied by the curve of each component
            // that opts in. For example, 4 with multipliers of 0.5 and 1.5 gives 3.
            float fireRate = Definition.FireRate.Evaluate(TimeParameter);
            if (_components != null)
            {
                for (int i = 0; i < _components.Count; i++)
                {
                    if (_components[i].Modifier.DoFireRateMultiplier)
                    {
                        fireRate *= _components[i].Modifier.FireRateMultiplier.Evaluate(TimeParameter);
                    }
                }
            }
            return fireRate;
        }
    }

    public TargetInterface TargetInterface
    {
        get;
        protected set;
    }

    public BaseFiringShapeDefinition FiringShape
    {
        get;
        protected set;
    }

    public override TargetInterface ParentInterface
    {
        set
        {
            // Base Initialize assigns this; RefreshModifiers later passes it to the realiser.
            TargetInterface = value;
        }
    }

    public float ChargeFactor
    {
        get
        {
            // -1 marks that no charge is in progress; OnUpdate sets it when a charging weapon is
            // released while reloading.
            if (_startShootingTime < 0)
            {
                return 0f;
            }
            // The fraction of MaxChargeTime that has passed, clamped to 0..1; for example, 0.75 s
            // into a 1.5 s maximum gives 0.5.
            return Mathf.Clamp01((_localTime - _startShootingTime) / Definition.Charge.MaxChargeTime);
        }
    }

    public float DamageModifier
    {
        get
        {
            if (DoCharging)
            {
                return Definition.Charge.DamageModifierOverCharge.Evaluate(ChargeFactor) * _damageModifier;
            }
            return _damageModifier;
        }
    }

    #endregion

    #region States

    protected BaseShapeRealiser _shapeRealiser;

    public bool DoCharging
    {
        get
        {
            if (Definition.DoCharging)
            {
                return true;
            }
            return false;
        }
    }

    public override bool AllowAimingBeforeClipDone
    {
        get
        {
            // Without a definition, this logs an error and allows aiming.
            if(Definition == null)
            {
                Debug.LogError("ComponentWeaponSystem without definition -- " + this, this);
                return true;
            }
            return Definition.AllowAimChangeBeforeClipDone;
        }
    }

    /// <summary>
    /// Applies the modifiers output by all <see cref="WeaponComponent"/>s; called when the components have changed.
    /// </summary>
    void RefreshModifiers()
    {
        // Records the refresh time, which ReloadClip(false) uses as its reload start.
        _lastTimeComponentsRefreshed = _localTime;
        bool shooting = IsShooting;
        // Shooting is stopped during the rebuild, which sets the realiser to Waiting, and is
        // restarted afterwards if it was on.
        StopShooting();
        // The definition's firing shape is the default; when several components supply a shape,
        // the last one in the list wins.
        FiringShape = Definition.FiringShape;
        if (_components != null)
        {
            _spreadAngleMods.Clear();
            for (int i = 0; i < _components.Count; i++)
            {
                if (_components[i].Modifier.DoModifySpreadAngles)
                {
                    _spreadAngleMods.Add(_components[i].Modifier.SpreadAngle);
                }
                if (_components[i].Modifier.FiringShape != null)
                {
                    FiringShape = _components[i].Modifier.FiringShape;
                }
            }
            _spreadAngleMods.Sort();
        }

        // One bullet modifier per component, in list order, is passed to the factory for the new
        // pool.
        var moduls = new BulletModifier[_components.Count];

        for (int i = 0; i < _components.Count; i++)
        {
            moduls[i] = _components[i].Modifier.BulletModifier;
        }

        // The previous pool's prefab is cleared before a new pool is requested for this weapon.
        if(Pool != null)
        {
            Pool.Prefab = null;
        }
        Pool = BulletFactory.RequestPool(ProjectilePrefab, this, moduls);

        _shapeRealiser.Setup(Pool, FiringShape, TargetInterface, this);
        if (shooting)
        {
            StartShooting();
        }
        _areComponentsDirty = false;
    }

    public AbstractBullet ProjectilePrefab
    {
        get
        {
            return _definition.Bullet;
        }
    }

	public BulletFactory.BulletPool Pool;
    
    Transform _muzzleObjectTransform;
    private void RefreshDefinitionInstantiation()
    {
        if(_muzzleObjectTransform != null)
        {
            // The old muzzle's ComponentWeaponSystemMuzzleBase parts are unset before the muzzle
            // goes back to the pool.
            var muzzles = _muzzleObjectTransform.GetComponentsInChildren<ComponentWeaponSystemMuzzleBase>();
            for (int i = 0; i < muzzles.Length; i++)
            {
                muzzles[i].Unsetup(this);
            }

            Utilities.Pool.Instance.Despawn(_muzzleObjectTransform, true);
        }
        if (_definition.MuzzlePrefab != null)
        {
            _muzzleObjectTransform = Utilities.Pool.Instance.Spawn(_definition.MuzzlePrefab.transform, MyTransform.position, Quaternion.identity, MyTransform);
            // The muzzle is spawned as a child, and its local pose is then reset so that it sits
            // exactly on the weapon.
            _muzzleObjectTransform.localRotation = Quaternion.identity;
            _muzzleObjectTransform.localPosition = Vector3.zero;
            var muzzles = _muzzleObjectTransform.GetComponentsInChildren<ComponentWeaponSystemMuzzleBase>();
            for (int i = 0; i < muzzles.Length; i++)
            {
                muzzles[i].Setup(this);
            }
        }

        if (_shapeRealiser != null)
        {
            // Unity destroys the old realiser at the end of the frame, and a new realiser is added
            // below.
            Destroy(_shapeRealiser);
        }

        var gameObject = this.gameObject;
        // With LockClipSourceTransform, the realiser lives on its own child object, so OnUpdate
        // can pin it to the pose captured when each clip began while the weapon itself keeps
        // turning.
        if (_definition.LockClipSourceTransform)
        {
            gameObject = new GameObject("ShapeRealiser-" + _definition.ID);
            gameObject.transform.SetParent(transform);
        }
        // Projectile bullets get a ProjectileShapeRealiser; any other bullet type gets a
        // BeamShapeRealiser.
        if (_definition.Bullet as ProjectileBehaviour)
        {
            _shapeRealiser = gameObject.AddComponent<ProjectileShapeRealiser>();
        }
        else
        {
            _shapeRealiser = gameObject.AddComponent<BeamShapeRealiser>();
        }
    }

    #endregion

    #region Actions

    public override void Initialize(TargetInterface parentInterface)
    {
        base.Initialize(parentInterface);
    }

    public void Initialize(TargetInterface parentInterface, WeaponDefinition definition)
    {
        // The order matters: base setup finds the stat entity and target first, then the edit-time
        // components are added, and only then does setting Definition build the muzzle and the
        // realiser.
        base.Initialize(parentInterface);
        if(EDIT_TIME_COMPONENTS != null)
        {
            _components.AddRange(EDIT_TIME_COMPONENTS);
        }
        Definition = definition;
    }

    public override void OnUpdate(float deltaTime)
    {
        // ChargeFactor is sampled before and after the clock advances, so OnMaxCharged fires only
        // on the step that crosses 1.
        float lastFrameChargeFactor = ChargeFactor;
        _localTime += deltaTime;
        if (ChargeFactor >= 1f && lastFrameChargeFactor < 1f)
        {
            OnMaxCharged.Invoke(this);
        }
        if (_areComponentsDirty)
        {
            RefreshModifiers();
        }
        if (_definition.LockClipSourceTransform)
        {
            // Keeps the separate realiser fixed at the pose captured when the clip began.
            _shapeRealiser.MyTransform.position = _firingPosition;
            _shapeRealiser.MyTransform.rotation = _firingRotation;
        }
        var status = _shapeRealiser.OnUpdate(deltaTime);
        // Waiting means the realiser has finished its current clip or is idle.
        if (status == BaseShapeRealiser.FiringStatus.Waiting)
        {
            if (_clipsRemainCount > 0)
            {
                CurrentSystemState = WeaponSystemState.Clipping;
                // Once _clipReloadRemaining has counted down, one clip is used and the realiser is
                // set to Firing. For example, a ClipSize of 3 with a TimeBetweenClips of 0.2 gives
                // three clips about 0.2 s apart, the first after FirstClipDelay.
                if (_clipReloadRemaining > 0f)
                {
                    _clipReloadRemaining -= deltaTime;
                }
                else
                {
                    _clipReloadRemaining = Definition.TimeBetweenClips;
                    _clipsRemainCount--;
                    _shapeRealiser.Status = BaseShapeRealiser.FiringStatus.Firing;
                    if (_definition.LockClipSourceTransform)
                    {
                        // The pose is captured only at clip start, so a locked clip keeps its
                        // first direction.
                        _firingRotation = MyTransform.rotation;
                        _firingPosition = MyTransform.position;
                        _shapeRealiser.MyTransform.position = _firingPosition;
                        _shapeRealiser.MyTransform.rotation = _firingRotation;
                    }
                }
            }
            else
            {
                CurrentSystemState = WeaponSystemState.Reloading;
                // A value of -1 means the reload has not begun. The first Reloading step records
                // its start and stops a semi-automatic weapon, so each trigger press fires one
                // refill.
                if (_startReloadTime < 0)
                {
                    if (Definition.Type == WeaponDefinition.FiringType.SemiAutomatic)
                    {
                        StopShooting();
                    }
                    _startReloadTime = _localTime;
                }
                // Non-charging weapons refill only while the trigger is held and ReloadTime has
                // passed; charging weapons refill in ReleaseTrigger instead.
                if (IsShooting && !DoCharging && (_localTime - _startReloadTime >= ReloadTime))
                {
                    ReloadClip();
                }
                if (!IsShooting && DoCharging)
                {
                    // Releasing a charging weapon while reloading clears the charge start, so
                    // ChargeFactor drops to 0.
                    _startShootingTime = -1;
                }
            }
        }
        else
        {
            CurrentSystemState = WeaponSystemState.Bursting;
        }
    }

    public override void ShootOnce()
    {
        // Starts the charge clock and refills at once, regardless of ReloadTime or the trigger.
        _startShootingTime = _localTime;
        ReloadClip();
    }
    
    public override void PressTrigger()
    {
        base.PressTrigger();
        if (DoCharging)
        {
            CurrentSystemState = WeaponSystemState.Charging;
            OnStartCharging.Invoke(this);
        }
        else
        {
            CurrentSystemState = WeaponSystemState.Bursting;
        }
    }

    public override void ReleaseTrigger()
    {
        base.ReleaseTrigger();
        if (DoCharging)
        {
            if (CurrentSystemState == WeaponSystemState.Reloading)
            {
                // ReloadClip runs here, before the next OnUpdate clears _startShootingTime, so the
                // damage and spread use the charge built up. OnEndCharging reports the charge
                // whether or not the refill happened.
                if (_localTime - _startReloadTime >= ReloadTime)
                {
                    ReloadClip();
                }
                OnEndCharging.Invoke(this, ChargeFactor);
            }
            else if (CurrentSystemState == WeaponSystemState.Charging)
            {
                OnEndCharging.Invoke(this, ChargeFactor);
            }
        }
        if (Definition.EmptyClipsOnReleaseTrigger)
        {
            // Dropping the remaining clips cuts the burst short; the next Waiting step moves to
            // Reloading.
            _clipsRemainCount = 0;
        }
    }

    #endregion

    #region Flags

    /// <summary>
    /// Weapon-local clock, advanced only by OnUpdate; reload and charge times are measured against
    /// it.
    /// </summary>
    float _localTime;

    float _startReloadTime;

    /// <summary>
    /// Used to count the charge factor.
    /// </summary>
    float _startShootingTime;


    public override void StartShooting()
    {
        if (!IsShooting)
        {
            base.StartShooting();
            // When more than one second has passed since the last start, the realiser is told that
            // the next bullet is the first.
            if (_localTime - _startShootingTime > 1f)
            {
                _shapeRealiser.IsFirstBullet = true;
            }
            // Every fresh start resets the start time, so ChargeFactor restarts from 0.
            _startShootingTime = _localTime;
        }
    }

    public override void StopShooting()
    {
        if (IsShooting)
        {
            base.StopShooting();
            if (_shapeRealiser != null)
            {
                // Setting Waiting ends the clip the realiser is currently firing.
                _shapeRealiser.Status = BaseShapeRealiser.FiringStatus.Waiting;
            }
        }
    }

    protected void ReloadClip(bool checkSwitchTime = true)
    {
        if (checkSwitchTime)
        {
            // The default path clears the reload start, waits FirstClipDelay and loads ClipSize
            // clips.
            _startReloadTime = -1;
            _clipReloadRemaining = Definition.FirstClipDelay;
            _clipsRemainCount = ClipSize;
        }
        else
        {
            // With false, no clips are loaded, and Reloading measures ReloadTime from the last
            // component refresh.
            _startReloadTime = _lastTimeComponentsRefreshed;
            _clipReloadRemaining = Definition.TimeBetweenClips;
            _clipsRemainCount = 0;
        }
        // Damage and spread are set on the realiser at refill time, so charge and stat changes
        // take effect only at the next refill.
        _shapeRealiser.DamageModifier = DamageModifier;
        _shapeRealiser.SpreadAngle = SpreadAngle;
    }

    bool _areComponentsDirty = false;

    /// <summary>
    /// Indicates when the <seealso cref="_components"/> are refreshed.
    /// </summary>
    float _lastTimeComponentsRefreshed = -1f;

    /// <summary>
    /// The stat handlers below only store the latest values, which ReloadTime, SpreadAngle and
    /// DamageModifier read when needed; the defaults of 1, 0 and 1 leave the weapon unchanged.
    /// </summary>
    float _fireRateModifier = 1f;
    protected override void OnFireRateModifierChanged(NonConsumableStat stat, float oldValue, float newValue)
    {
        _fireRateModifier = newValue;
    }
    private float _spreadAngleModifier = 0f;
    protected override void OnAccuracyModifierChanged(NonConsumableStat stat, float oldValue, float newValue)
    {
        _spreadAngleModifier = newValue;
    }
    float _damageModifier = 1f;
    protected override void OnWeaponDamageModifierChanged(NonConsumableStat stat, float oldValue, float newValue)
    {
        _damageModifier = newValue;
    }

    #endregion

    #region Calculation

    private int _clipsRemainCount;
    private List<WeaponPropertySingle> _spreadAngleMods = new List<WeaponPropertySingle>();
    float _clipReloadRemaining;

    public override bool HasAnyAmmo
    {
        get
        {
            // This weapon reports its ammo as always available, uses no ammo types and ignores
            // UpdateHasAmmo.
            return true;
        }
    }

    public override List<AmmoType> UsedAmmoTypes
    {
        get
        {
            return new List<AmmoType>();
        }
    }

    public override void UpdateHasAmmo(float[] perTypeFlags)
    {
    }

    Vector3 _firingPosition;
    Quaternion _firingRotation;

    public void AddWeaponComponent(WeaponComponent component)
    {
        _components.Add(component);
        // The changes take effect on the next OnUpdate, through RefreshModifiers.
        _areComponentsDirty = true;
    }

    public void AddWeaponComponent(params WeaponComponent[] components)
    {
        _components.AddRange(components);
        _areComponentsDirty = true;
    }

    public void RemoveWeaponComponent(WeaponComponent component)
    {
        // List.Remove drops only the first match; a missing component is ignored but still marks
        // the list dirty.
        _components.Remove(component);
        _areComponentsDirty = true;
    }

    public void RemoveWeaponComponent(params WeaponComponent[] components)
    {
        for (int i = 0; i < components.Length; i++)
        {
            _components.Remove(components[i]);
        }
        _areComponentsDirty = true;
    }

    #endregion
}
