/*
 * Drives a muzzle particle system from weapon-system events. SafeEventType selects which events
 * Setup subscribes to and how each one affects the particles: emitting a fixed burst per shot,
 * enabling emission and playing on start, on clip or at maximum charge, stopping on stop, or
 * enabling while charging. Emission is toggled on the root and, optionally, on every child system.
 * With UseTimeout, a coroutine turns emission off after Timeout seconds. Unsetup mirrors Setup's
 * conditions to remove the listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComponentWeaponSystemMuzzleParticle : ComponentWeaponSystemMuzzleBase
{
	public enum FiringPointSafeEventType
	{
		StartStop = 0,
		ShotFired = 1,
		ChargingStartEnd = 2,
		ChargingEnd = 3,
		ClipReload = 4,
		ChargingEndShotFired = 5,
		ChargeMax = 6,
	}

	[Header("Edit Or Runtime")]
	public ParticleSystem ParticleSystem;
	/// <summary>
	/// Filled on the first SetEmission call and then reused. GetComponentsInChildren includes the
	/// root, so the root is set twice.
	/// </summary>
	List<ParticleSystem> _childSystems;

	[Header("Edit Time")]
	public FiringPointSafeEventType SafeEventType = FiringPointSafeEventType.ShotFired;

	[Header("Shot Fired Mode - Edit or Runtime")]
	public Int32 ParticleEmitCountOnShotFired = 1;

	[Header("Start Stop Mode - Edit or Runtime")]
	public Boolean PlayParticleSystemOnStartShooting = true;
	public Boolean UseTimeout;
	public Single Timeout = 1f;
	public Boolean DoStopChildrenEmission = true;

	[Header("Read-Only")]
	public Single CurrentTimeout;

	Coroutine _timeoutCoroutine;
	Coroutine _chargeTrackingRoutine;

	protected override void OnFirstEnable()
	{
		base.OnFirstEnable();
		if (ParticleSystem == null)
		{
			ParticleSystem = GetComponent<ParticleSystem>();
			if (ParticleSystem == null)
			{
				Debug.LogError("ParticleSystem not found on " + gameObject.name, gameObject);
			}
		}
	}

	protected override void OnEachEnable()
	{
		base.OnEachEnable();
		// A pooled instance starts each enable with emission off, until an event turns it on.
		SetEmission(false);
	}

	protected override void OnEachDisable()
	{
		base.OnEachDisable();
		SetEmission(false);
		if (UseTimeout)
		{
			CoroutineHandle(false);
		}
	}

	void CoroutineHandle(Boolean start)
	{
		if (start)
		{
			// Only the latest handle is kept, so the next stop request cancels only the latest
			// coroutine.
			_timeoutCoroutine = StartCoroutine(TimeoutCoroutine());
		}
		else if (_timeoutCoroutine != null)
		{
			StopCoroutine(_timeoutCoroutine);
			_timeoutCoroutine = null;
		}
	}

	IEnumerator TimeoutCoroutine()
	{
		while (true)
		{
			if (CurrentTimeout < Timeout)
			{
				// Accumulates frame time until Timeout is reached. For example, a Timeout of 1 at
				// 60 fps takes about 60 frames before emission is switched off.
				CurrentTimeout += Time.deltaTime;
				yield return null;
			}
			else
			{
				SetEmission(false);
				break;
			}
		}
		// Clears the handle after the loop ends so the field does not keep pointing at a finished
		// coroutine.
		CoroutineHandle(false);
	}

	public void SetEmission(Boolean enabled)
	{
		// The emission module is a struct, but setting enabled on it writes through to the
		// particle system.
		var emission = ParticleSystem.emission;
		emission.enabled = enabled;
		if (DoStopChildrenEmission)
		{
			if (_childSystems == null)
			{
				_childSystems = new List<ParticleSystem>();
				ParticleSystem.GetComponentsInChildren(_childSystems);
			}
			for (int i = 0; i < _childSystems.Count; i++)
			{
				var childEmission = _childSystems[i].emission;
				childEmission.enabled = enabled;
			}
		}

	}

	public virtual void OnShotFired()
	{
		if (SafeEventType == FiringPointSafeEventType.ShotFired)
		{
			// Shot-fired mode emits a fixed number of particles immediately, without enabling
			// continuous emission.
			ParticleSystem.Emit(ParticleEmitCountOnShotFired);
		}
		else if (SafeEventType == FiringPointSafeEventType.ChargingEndShotFired)
		{
			// In charge-then-shot mode, a shot ends any charge tracking still running and turns
			// emission off again.
			if (_chargeTrackingRoutine != null)
			{
				StopCoroutine(_chargeTrackingRoutine);
				_chargeTrackingRoutine = null;
			}
			SetEmission(false);
		}
	}

	public virtual void OnStartShooting()
	{
		if (SafeEventType == FiringPointSafeEventType.StartStop)
		{
			if (UseTimeout)
			{
				ActivateSystems();
				CurrentTimeout = 0f;
				CoroutineHandle(true);
			}
			else
			{
				ActivateSystems();
			}
		}
	}

	/// <summary>
	/// Registered only in ClipReload mode, so it checks only for entry into Clipping, whatever the
	/// old state was.
	/// </summary>
	protected virtual void WeaponSystemStateChangedListener(ComponentWeaponSystem.WeaponSystemState arg1, ComponentWeaponSystem.WeaponSystemState arg2)
	{
		if (arg2 == ComponentWeaponSystem.WeaponSystemState.Clipping)
		{
			if (UseTimeout)
			{
				ActivateSystems();
				CurrentTimeout = 0f;
				CoroutineHandle(true);
			}
			else
			{
				ActivateSystems();
			}
		}
	}

	void OnStopShooting()
	{
		if (SafeEventType == FiringPointSafeEventType.StartStop || SafeEventType == FiringPointSafeEventType.ClipReload)
		{
			// StopEmitting lets existing particles live out their lifetime. The true argument also
			// stops child systems.
			ParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}
	}

	void ActivateSystems()
	{
		SetEmission(true);
		// Emission is enabled first. Play is needed only when the system is not already running.
		if (PlayParticleSystemOnStartShooting)
		{
			ParticleSystem.Play(true);
		}
	}

	void OnShootingChangedListener(Boolean startedShooting)
	{
		if (startedShooting)
		{
			OnStartShooting();
		}
		else
		{
			OnStopShooting();
		}
	}

	void OnShotFiredListener()
	{
		OnShotFired();
	}

	ComponentWeaponSystem _weaponSystem;

	void OnStartChargingListener(ComponentWeaponSystem s)
	{
		// Acts only if the weapon really is in Charging when the event arrives.
		if (SafeEventType == FiringPointSafeEventType.ChargingStartEnd && s.CurrentSystemState == ComponentWeaponSystem.WeaponSystemState.Charging)
		{
			ActivateSystems();
		}
		// The null check keeps at most one tracking coroutine running.
		if (SafeEventType == FiringPointSafeEventType.ChargingEndShotFired && _chargeTrackingRoutine == null)
		{
			_chargeTrackingRoutine = StartCoroutine(ChargeTracking());
		}
	}
	/// <summary>
	/// Yields before the first check, then polls ChargeFactor once per frame. It enables the effect
	/// on the first frame the factor reaches 1 and clears its own handle. It reads _weaponSystem,
	/// so it depends on Setup having run.
	/// </summary>
	IEnumerator ChargeTracking()
	{
		while (true)
		{
			yield return null;
			if (_weaponSystem.ChargeFactor >= 1f)
			{
				ActivateSystems();
				_chargeTrackingRoutine = null;
				yield break;
			}
		}
	}

	void OnEndChargingListener(ComponentWeaponSystem s, Single f)
	{
		if (SafeEventType == FiringPointSafeEventType.ChargingStartEnd)
		{
			// Charging-start-end mode turns emission off when charging ends. Charging-end mode
			// turns it on at that moment instead.
			SetEmission(false);
		}
		if (SafeEventType == FiringPointSafeEventType.ChargingEnd)
		{
			ActivateSystems();
		}
	}

	void OnMaxChargedListener(ComponentWeaponSystem cws)
	{
		// Registered only in ChargeMax mode.
		ActivateSystems();
	}

	public override void Setup(ComponentWeaponSystem ws)
	{
		_weaponSystem = ws;
		if (SafeEventType == FiringPointSafeEventType.StartStop || SafeEventType == FiringPointSafeEventType.ClipReload)
		{
			ws.OnShootingChangedEvent.AddListener(OnShootingChangedListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ShotFired || SafeEventType == FiringPointSafeEventType.ChargingEndShotFired)
		{
			ws.OnShotFiredEvent.AddListener(OnShotFiredListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ChargingStartEnd || SafeEventType == FiringPointSafeEventType.ChargingEndShotFired)
		{
			ws.OnStartCharging.AddListener(OnStartChargingListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ChargingStartEnd || SafeEventType == FiringPointSafeEventType.ChargingEnd)
		{
			ws.OnEndCharging.AddListener(OnEndChargingListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ClipReload)
		{
			ws.OnStateChanged.AddListener(WeaponSystemStateChangedListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ChargeMax)
		{
			ws.OnMaxCharged.AddListener(OnMaxChargedListener);
		}
	}

	public override void Unsetup(ComponentWeaponSystem ws)
	{
		_weaponSystem = null;
		// Stops tracking before it can read the weapon system that was just cleared.
		if (_chargeTrackingRoutine != null)
		{
			StopCoroutine(_chargeTrackingRoutine);
			_chargeTrackingRoutine = null;
		}
		if (SafeEventType == FiringPointSafeEventType.StartStop || SafeEventType == FiringPointSafeEventType.ClipReload)
		{
			ws.OnShootingChangedEvent.RemoveListener(OnShootingChangedListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ShotFired || SafeEventType == FiringPointSafeEventType.ChargingEndShotFired)
		{
			ws.OnShotFiredEvent.RemoveListener(OnShotFiredListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ChargingStartEnd || SafeEventType == FiringPointSafeEventType.ChargingEndShotFired)
		{
			ws.OnStartCharging.RemoveListener(OnStartChargingListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ChargingStartEnd || SafeEventType == FiringPointSafeEventType.ChargingEnd)
		{
			ws.OnEndCharging.RemoveListener(OnEndChargingListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ClipReload)
		{
			ws.OnStateChanged.RemoveListener(WeaponSystemStateChangedListener);
		}
		if (SafeEventType == FiringPointSafeEventType.ChargeMax)
		{
			ws.OnMaxCharged.RemoveListener(OnMaxChargedListener);
		}
	}
}
