/*
 * Weapon system that delegates to its FiringPointBase children, fanning out shooting, ticking,
 * ammo flags and stat modifiers over the firing point list. Initialize collects the points once,
 * including inactive ones, turns off their self update, seeds their fire-rate and damage
 * modifiers, and hooks their shots. Shots are re-raised as OnShotFiredEvent only without
 * InfiniteAmmo, which is how the manager learns to spend ammo. Ammo types and ammo presence are
 * derived from the points.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using StatSystem;

[Serializable]
public class WeaponSystem : BaseWeaponSystem
{
	/// <summary>
	/// Stays null until the FiringPoints getter fills it from active children, or until Initialize
	/// replaces it with all children.
	/// </summary>
	[SerializeField] private List<FiringPointBase> _firingPoints;

	/// <summary>
	/// Has one entry per firing point, with duplicates kept, so two points using the same type list
	/// it twice.
	/// </summary>
	public override List<AmmoType> UsedAmmoTypes
	{
		get
		{
			List<AmmoType> ammoTypes = new List<AmmoType>();
			for (int i = 0; i < _firingPoints.Count; i++)
			{
				ammoTypes.Add(_firingPoints[i].AmmoType);
			}
			return ammoTypes;
		}
	}

	public List<FiringPointBase> FiringPoints
	{
		get
		{
			if (_firingPoints == null)
			{
				_firingPoints = new List<FiringPointBase>();
				GetComponentsInChildren(_firingPoints);
			}
			return _firingPoints;
		}
		set { _firingPoints = value; }
	}

	/// <summary>
	/// The value is only pushed to each firing point and is not stored here.
	/// </summary>
	public override TargetInterface ParentInterface
	{
		set
		{
			for (int i = 0; i < FiringPoints.Count; i++)
			{
				FiringPoints[i].ParentInterface = value;
			}
		}
	}

	public override bool HasAnyAmmo
	{
		get
		{
			if (InfiniteAmmo) return true;
			for (int i = 0; i < FiringPoints.Count; i++)
			{
				if (FiringPoints[i].HasAmmo)
				{
					return true;
				}
			}
			return false;
		}
	}

	protected override void OnFireRateModifierChanged(NonConsumableStat stat, float oldValue, float newValue)
	{
		for (int i = 0; i < FiringPoints.Count; i++)
		{
			FiringPointBase firingPoint = FiringPoints[i];
			firingPoint.FireRateModifier = stat.FinalValue;
		}
	}

	protected override void OnWeaponDamageModifierChanged(NonConsumableStat stat, float oldValue, float newValue)
	{
		for (int i = 0; i < FiringPoints.Count; i++)
		{
			FiringPointBase firingPoint = FiringPoints[i];
			firingPoint.WeaponDamageModifier = stat.FinalValue;
		}
	}

	protected override void OnAccuracyModifierChanged(NonConsumableStat stat, float oldValue, float newValue)
	{
		
	}

	/// <summary>
	/// The flag is read before base.Initialize, so the one-time setup depends on its value on entry
	/// whatever the base call does to it.
	/// </summary>
	public override void Initialize(TargetInterface parentInterface)
	{
		bool init = _initialized;
		base.Initialize(parentInterface);
		
		if (!init)
		{
			_initialized = true;
			// includeInactive is true so disabled points are also set up, though the shooting
			// methods reach only active and enabled ones.
			FiringPoints = new List<FiringPointBase>(GetComponentsInChildren<FiringPointBase>(true));

			for (int i = 0; i < FiringPoints.Count; i++)
			{
				FiringPointBase firingPoint = FiringPoints[i];
				firingPoint.SelfUpdate = false;

				firingPoint.FireRateModifier = _myStatEntity.GetStatOfType(StatType.FireRateModifier).FinalValue;
				firingPoint.WeaponDamageModifier = _myStatEntity.GetStatOfType(StatType.WeaponDamageModifier).FinalValue;
				
				firingPoint.OnShotFired.AddListener(ShotFired);
				if (InfiniteAmmo)
				{
					firingPoint.HasAmmo = true;
				}
			}
		}
	}

	/// <summary>
	/// Each point gets the delta the manager passes, which is already scaled for inactive slots.
	/// </summary>
	public override void OnUpdate(float deltaTime)
	{
		if (FiringPoints != null)
		{
			for (int i = 0; i < FiringPoints.Count; i++)
			{
				FiringPoints[i].OnUpdate(deltaTime);
			}
		}
	}

	public override void StartShooting()
	{
		base.StartShooting();
		for (int i = 0; i < FiringPoints.Count; i++)
		{
			FiringPointBase firingPoint = FiringPoints[i];
			if (firingPoint.isActiveAndEnabled)
			{
				firingPoint.StartShooting();
			}
		}
	}

	public override void StopShooting()
	{
		base.StopShooting();
		for (int i = 0; i < FiringPoints.Count; i++)
		{
			FiringPointBase firingPoint = FiringPoints[i];
			if (firingPoint.isActiveAndEnabled)
			{
				firingPoint.StopShooting();	
			}
		}
	}

	public override void ShootOnce()
	{
		for (int i = 0; i < FiringPoints.Count; i++)
		{
			FiringPointBase firingPoint = FiringPoints[i];
			if (firingPoint.isActiveAndEnabled)
			{
				firingPoint.ShootOnce();
			}
		}
	}

	/// <summary>
	/// With InfiniteAmmo, shots are not reported, so the manager's SpendAmmo never runs for this
	/// weapon.
	/// </summary>
	private void ShotFired(FiringPointBase fpb)
	{
		if (!InfiniteAmmo)
		{
			OnShotFiredEvent.Invoke();
		}
	}

	/// <summary>
	/// Each point reads the report entry at (int)AmmoType, and InfiniteAmmo overrides the report
	/// entirely.
	/// </summary>
	public override void UpdateHasAmmo(float[] perTypeFlags)
	{
		for (int i = 0; i < FiringPoints.Count; ++i)
		{
			if (InfiniteAmmo)
			{
				FiringPoints[i].HasAmmo = true;
			}
			else
			{
				FiringPoints[i].UpdateHasAmmo(perTypeFlags[(int)FiringPoints[i].AmmoType]);
			}
		}
	}
}
