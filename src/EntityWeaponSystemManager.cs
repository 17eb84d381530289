/*
 * Manages an entity's list of weapon systems, where one slot is active and receives trigger, shot
 * and stop calls. FixedUpdate ticks every slot, running inactive ones on a scaled time step. Cache
 * must run before OnSetup, because setup and ammo refresh rely on the entity interface, stat
 * entity and ammo array that Cache stores. The first OnSetup equips weapons from the inspector
 * list and from under WeaponInstanceParent, subscribes to each ammo stat and selects slot 0. Ammo
 * stat values are gathered per AmmoType into one array and pushed to every weapon through
 * UpdateHasAmmo. Aim comes from the entity's Facing and rotates WeaponInstanceParent unless the
 * active weapon is reloading or clipping.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BehaviorDesigner.Runtime;
using StatSystem;

public abstract class EntityWeaponSystemManager : MonoBehaviour, IInterfaceInitializable
{
	/// <summary>
	/// Backing field for IsShooting: PressTrigger sets it, and ReleaseTrigger and StopShooting
	/// clear it.
	/// </summary>
	[SerializeField] private bool _isShooting;
	public Transform WeaponInstanceParent;
	[Header("Read-Only Ammo Properties")]
	public bool HasInfiniteAmmo = true;
	/// <summary>
	/// Holds one entry per AmmoType, in the order Enum.GetValues returns. Cache sizes it and
	/// RefreshAmmo fills it.
	/// </summary>
	float[] _ammoStatusReport;
	protected StatEntity _statEntity;
	protected EntityInterface _entityInterface;
	[Header("Read-Only Weapon Properties")]
	private int _activeWeaponSystemIndex = -1;
	public List<BaseWeaponSystem> WeaponSystems = new List<BaseWeaponSystem>();
	[SerializeField] private bool _canShoot = true;
	public SafeEvent OnStartShooting = new SafeEvent();
	public SafeEvent OnEndShooting = new SafeEvent();
	public SafeEvent<BaseWeaponSystem, BaseWeaponSystem> OnActiveWeaponChangedEvent = new SafeEvent<BaseWeaponSystem, BaseWeaponSystem>();
	public SafeEvent<BaseWeaponSystem> OnWeaponEquippedEvent = new SafeEvent<BaseWeaponSystem>();
	/// <summary>
	/// Multiplier on fixedDeltaTime for non-active slots, so with a 0.02 s step and 0.2 an inactive
	/// weapon advances 0.004 s per tick.
	/// </summary>
	public float UpdateTimeScaleForInactiveWeapons = .2f;

	/// <summary>
	/// Once set, OnSetup stops re-equipping and re-subscribing and only refreshes ammo and
	/// reselects slot 0.
	/// </summary>
	private bool _didSetupOnce;

	private void OnDrawGizmosSelected()
	{
		if (AimDirection != Vector2.zero)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(transform.position, transform.position + (Vector3)AimDirection);
			Gizmos.color = Color.white;
		}
	}

	public Vector2 AimDirection { get; protected set; }
	
	public bool HasAmmo
	{
		get
		{
			if (ActiveWeaponSystem)
			{
				return ActiveWeaponSystem.HasAnyAmmo;
			}
			return false;
		}
	}

	/// <summary>
	/// Setting the same index does nothing, and an out-of-range index leaves ActiveWeaponSystem
	/// null.
	/// </summary>
	public int ActiveWeaponSystemIndex { 
		get
		{
			return _activeWeaponSystemIndex;
		}
		set
		{
			if (_activeWeaponSystemIndex == value) return;
			var oldWeapon = ActiveWeaponSystem;
			
			// SpendAmmo is unhooked and the trigger released while the index still points at the
			// old weapon, so ReleaseTrigger acts on that weapon and not the new one.
			bool wasShooting = false;
			if (ActiveWeaponSystem)
			{
				ActiveWeaponSystem.OnShotFiredEvent.RemoveListener(SpendAmmo);
				if (ActiveWeaponSystem.IsShooting)
				{
					wasShooting = true;
					ReleaseTrigger();
				}
			}
			_activeWeaponSystemIndex = value;
			var newWeapon = ActiveWeaponSystem;
			// Listeners get (old, new) before either weapon is deactivated or activated.
			OnActiveWeaponChangedEvent.Invoke(oldWeapon, newWeapon);
			
			if (oldWeapon) oldWeapon.Deactivate();
			if (newWeapon) newWeapon.Activate();
			
			// A null new weapon is logged only when slots exist, so selecting slot 0 with an empty
			// list stays silent.
			if (newWeapon == null)
			{
				if (WeaponSystems.Count > 0)
				{
					Debug.LogError("Active weapon is set to an invalid index!", this);
				}
			}
			else
			{
				// The HasListener check keeps SpendAmmo from being added twice if the weapon was
				// already hooked when it was installed in its slot.
				if (!newWeapon.OnShotFiredEvent.HasListener(SpendAmmo))
				{
					newWeapon.OnShotFiredEvent.AddListener(SpendAmmo);
				}
				// A trigger held on the old weapon is pressed again on the new one, so firing
				// carries across the switch.
				if (wasShooting) PressTrigger();
			}
		}
	}

	/// <summary>
	/// Returns null for any index outside 0..Count-1, including the initial -1.
	/// </summary>
	public BaseWeaponSystem ActiveWeaponSystem
	{
		get
		{
			if (WeaponSystems.Count <= ActiveWeaponSystemIndex || ActiveWeaponSystemIndex < 0)
			{
				return null;
			}
			return WeaponSystems[ActiveWeaponSystemIndex];
		}
	}

	public bool IsShooting
	{
		get { return _isShooting; }
		private set { _isShooting = value; }
	}

	public bool CanShoot
	{
		get { return _canShoot; }
		// Turning shooting off stops an active burst first, while turning it back on does not
		// resume firing.
		set {
			if (!value && IsShooting) StopShooting();
			_canShoot = value;
		}
	}

	protected List<PhasedWeaponSystemTween> _weaponSystemTweens = new List<PhasedWeaponSystemTween>();

	/// <summary>
	/// Tweens are collected from active child components, and the ammo array gets one slot per
	/// AmmoType value.
	/// </summary>
	public virtual void Cache(TargetInterface ownerInterface)
	{
		_entityInterface = ownerInterface.AsEntityInterface;
		GetComponentsInChildren(_weaponSystemTweens);
		
		var x = Enum.GetValues(typeof(AmmoType));
		_ammoStatusReport = new float[x.Length];
		_statEntity = _entityInterface.DestroyableStatEntity;
	}
	
	void SetupOnce()
	{
		if (_didSetupOnce) return;
		_didSetupOnce = true;
		
		// The inspector list is copied and cleared so that every weapon, inspector ones first and
		// then those under WeaponInstanceParent, goes through EquipWeaponSystem and is initialized
		// and hooked to SpendAmmo.
		var equippedWeaponSystems = new List<BaseWeaponSystem>(WeaponSystems);
		WeaponSystems.Clear();
		
		equippedWeaponSystems.AddRange(WeaponInstanceParent.GetComponentsInChildren<BaseWeaponSystem>());
		for (int ws = 0; ws < equippedWeaponSystems.Count; ws++)
		{
			EquipWeaponSystem(ws, equippedWeaponSystems[ws]);
		}
		
		// The report is filled once here, and every later ammo stat change reruns RefreshAmmo
		// through the three-argument overload.
		RefreshAmmo();
		
		var x = (AmmoType[])Enum.GetValues(typeof(AmmoType));
		for (int i = 0; i < x.Length; ++i)
			((ConsumableStat)(object)_statEntity.GetStatOfType(x[i].ToStatType())).OnCurrentValueChanged.AddListener(RefreshAmmo);

		// If a weapon was equipped, EquipWeaponSystem already chose index 0 and this does nothing.
		// With no weapons it moves -1 to 0, and ActiveWeaponSystem stays null.
		ActiveWeaponSystemIndex = 0;
	}

	/// <summary>
	/// Later calls only refresh ammo and reselect slot 0, which raises the change event only if
	/// another slot was active.
	/// </summary>
	public virtual void OnSetup()
	{
		if (!_didSetupOnce)
		{
			SetupOnce();
			return;
		}
		else
		{
			RefreshAmmo();
			ActiveWeaponSystemIndex = 0;	
		}
	}

	public virtual void OnStart()
	{
		
	}

	public virtual void OnStop()
	{
		StopShooting();
	}

	public virtual void OnReset()
	{
		
	}
	
	/// <summary>
	/// The trigger is forwarded to the active weapon before the shooting flag and OnStartShooting
	/// are set.
	/// </summary>
	public virtual void PressTrigger()
	{
		ActiveWeaponSystem.PressTrigger();
		IsShooting = true;
		OnStartShooting.Invoke();
	}

	public virtual void ReleaseTrigger()
	{
		ActiveWeaponSystem.ReleaseTrigger();
		IsShooting = false;
		OnEndShooting.Invoke();
	}

	public virtual void ShootOnce()
	{
		var ws = ActiveWeaponSystem;
		if (ws != null)
		{
			ws.ShootOnce();
		}
	}

	/// <summary>
	/// Calls the weapon's StopShooting rather than ReleaseTrigger and returns whether anything was
	/// firing. When idle it does nothing and returns false.
	/// </summary>
	public bool StopShooting()
	{
		if (IsShooting)
		{
			ActiveWeaponSystem.StopShooting();
			IsShooting = false;
			OnEndShooting.Invoke();
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Adapter whose signature matches the stat change event. Its arguments are ignored and a full
	/// refresh runs.
	/// </summary>
	private void RefreshAmmo(ConsumableStat stat, float oldValue, float newValue)
	{
		RefreshAmmo();
	}
	
	/// <summary>
	/// The index refers to the tweens gathered in Cache. An out-of-range index is logged and
	/// returns false, while StopTween returns false silently.
	/// </summary>
	public virtual bool StartTween(int index)
	{
		if (index >= 0 && index < _weaponSystemTweens.Count)
		{
			_weaponSystemTweens[index].StartExecution();
			return true;
		}
		else
		{
			Debug.LogError("Invalid tween index " + index + " on gameObject " + gameObject.name, gameObject);
			return false;
		}
	}

	public virtual bool StopTween(int index)
	{
		if (index >= 0 && index < _weaponSystemTweens.Count)
		{
			_weaponSystemTweens[index].StopExecution();
			return true;
		}
		return false;
	}
	
	public virtual bool IsTweenRunning(int index)
	{
		if (index >= 0 && index < _weaponSystemTweens.Count)
		{
			return _weaponSystemTweens[index].IsExecuting;
		}
		else
		{
			return false;
		}
	}

	public void RefreshAmmoExternal()
	{
		RefreshAmmo();
	}

	/// <summary>
	/// Rebuilds the whole report and then pushes it to every non-null slot. With HasInfiniteAmmo
	/// every entry gets the same fixed constant and no stat is read.
	/// </summary>
	protected virtual void RefreshAmmo()
	{
		var x = (AmmoType[])Enum.GetValues(typeof(AmmoType));
		for (int i = 0; i < x.Length; ++i)
		{
			if (HasInfiniteAmmo)
			{
				_ammoStatusReport[i] = 1073741824f;
				continue;
			}

			_ammoStatusReport[i] = ((ConsumableStat)(object)_statEntity.GetStatOfType(x[i].ToStatType())).CurrentValue;
		}
		
		for (int i = 0; i < WeaponSystems.Count; i++)
		{
			if (WeaponSystems[i] == null)
			{
				Debug.LogError("Weapon system is null");
			}
			else
			{
				WeaponSystems[i].UpdateHasAmmo(_ammoStatusReport);
			}
		}
	}

	/// <summary>
	/// Reuses the last report without re-reading the stats, so a newly equipped weapon sees the
	/// values from the latest full refresh.
	/// </summary>
	protected virtual void RefreshAmmo(int weaponIndex)
	{
		WeaponSystems[weaponIndex].UpdateHasAmmo(_ammoStatusReport);
	}

	protected float _cachedRotationAngle;
	/// <summary>
	/// The angle is in degrees about Z, for example (0,1) gives 90 and (-1,0) gives 180.
	/// </summary>
	public void SetAimDirection(Vector2 direction)
	{
		AimDirection = direction;
		_cachedRotationAngle = (Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		RotateIfAvailable();
	}

	protected virtual void RotateIfAvailable()
	{
		// With no active weapon, or one that allows aiming mid-clip, rotation always applies.
		// Otherwise this assumes the weapon is a ComponentWeaponSystem and freezes aim while it is
		// Reloading or Clipping.
		if (ActiveWeaponSystem == null ||
			ActiveWeaponSystem.AllowAimingBeforeClipDone)
		{
			WeaponInstanceParent.rotation = Quaternion.Euler(0, 0, _cachedRotationAngle);
			return;
		}
		
		var acws = ActiveWeaponSystem as ComponentWeaponSystem;
		if (acws.CurrentSystemState != ComponentWeaponSystem.WeaponSystemState.Reloading &&
			acws.CurrentSystemState != ComponentWeaponSystem.WeaponSystemState.Clipping)
		{
			WeaponInstanceParent.rotation = Quaternion.Euler(0, 0, _cachedRotationAngle);
		}
	}

	/// <summary>
	/// SetAimDirection already calls RotateIfAvailable, so rotation runs twice per step with the
	/// same angle before the systems tick.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		SetAimDirection(_entityInterface.Facing);
		RotateIfAvailable();
		UpdateSystems();
	}

	/// <summary>
	/// The active slot advances by the full fixed step and the others by the scaled step, and null
	/// slots are logged and skipped.
	/// </summary>
	protected void UpdateSystems()
	{
		for (int i = 0; i < WeaponSystems.Count; i++)
		{
			if (i == ActiveWeaponSystemIndex)
			{
				if (WeaponSystems[i] != null)
				{
					WeaponSystems[i].OnUpdate(Time.fixedDeltaTime);
				}
				else
				{
					Debug.LogError("WeaponSystem[" + i + "] is null!");
				}
			}
			else
			{
				if (WeaponSystems[i] != null)
				{
					WeaponSystems[i].OnUpdate(Time.fixedDeltaTime * UpdateTimeScaleForInactiveWeapons);
				}
				else
				{
					Debug.LogError("WeaponSystem[" + i + "] is null!", gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Zero counts as empty because the check is strictly greater than zero.
	/// </summary>
	public bool HasAmmoOfType(AmmoType ammoType)
	{
		return GetAmmoStat(ammoType).CurrentValue > 0f;
	}

	public ConsumableStat GetAmmoStat(AmmoType type)
	{
		return (ConsumableStat)(object)_statEntity.GetStatOfType(type.ToStatType());
	}

	/// <summary>
	/// For the outgoing weapon, SpendAmmo is removed, the manager's StopShooting (which acts on the
	/// active weapon) runs, and the weapon is deactivated. The incoming weapon is then hooked and
	/// activated, and passing null just clears the slot.
	/// </summary>
	protected void ReplaceExistingWeaponSystemReference(int index, BaseWeaponSystem newWeaponSystem)
	{
		if (WeaponSystems[index] != null)
		{
			WeaponSystems[index].OnShotFiredEvent.RemoveListener(SpendAmmo);
			StopShooting();
			WeaponSystems[index].Deactivate();
		}
		
		WeaponSystems[index] = newWeaponSystem;
		
		if (WeaponSystems[index] != null)
		{
			WeaponSystems[index].OnShotFiredEvent.AddListener(SpendAmmo);
			WeaponSystems[index].Activate();
		}
	}

	/// <summary>
	/// Pads the list with nulls until the index exists, so with 1 slot, index 3 adds three nulls.
	/// SelfUpdate is turned off so UpdateSystems drives the weapon, and the previous occupant is
	/// returned, or null.
	/// </summary>
	public BaseWeaponSystem EquipWeaponSystem(int index, BaseWeaponSystem newWeaponSystem)
	{
		bool didAddOnEquip = false;
		while (index >= WeaponSystems.Count)
		{
			didAddOnEquip = true;
			WeaponSystems.Add(null);
		}
		var oldSys = UnequipWeaponSystem(index);
		if (newWeaponSystem != null)
		{
			newWeaponSystem.SelfUpdate = false;
			newWeaponSystem.Initialize(_entityInterface);
		}
		ReplaceExistingWeaponSystemReference(index, newWeaponSystem);
		if (newWeaponSystem != null)
			RefreshAmmo(index);
		
		// The first weapon equipped while no slot is chosen becomes the active one.
		if (_activeWeaponSystemIndex < 0)
		{
			ActiveWeaponSystemIndex = index;
		}
		OnWeaponEquippedEvent.Invoke(newWeaponSystem);
		// Runs only when the slot already existed and a weapon was given.
		if (!didAddOnEquip && newWeaponSystem != null)
			newWeaponSystem.Activate();
		return oldSys;
	}

	/// <summary>
	/// An out-of-range index returns null without changes. The slot stays in the list as null, so
	/// Count never shrinks.
	/// </summary>
	public BaseWeaponSystem UnequipWeaponSystem(int index)
	{
		if (WeaponSystems.Count <= index) return null;
		BaseWeaponSystem system = WeaponSystems[index];
		if (system != null)
		{
			system.SelfUpdate = false;
			if (system.IsShooting)
			{
				system.StopShooting();
			}
			system.ParentInterface = null;
			// Clearing the slot unhooks SpendAmmo and deactivates the weapon before Detach runs.
			ReplaceExistingWeaponSystemReference(index, null);
			
			system.Detach();
		}

		return system;
	}

	/// <summary>
	/// Hooked to OnShotFiredEvent of installed weapons. The base version does nothing, so
	/// subclasses decide how shots consume ammo.
	/// </summary>
	public virtual void SpendAmmo()
	{
		
	}

	/// <summary>
	/// A negative delta consumes ammo. The new value is written straight to the stat without any
	/// clamping here.
	/// </summary>
	public void ChangeAmmo(AmmoType ammoType, float delta)
	{
		var stat = GetAmmoStat(ammoType);
		stat.CurrentValue = stat.CurrentValue + delta;
	}
}
