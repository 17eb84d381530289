/*
 * Plays weapon sounds in response to weapon-system events that Setup subscribes to. These include
 * one-shots at the muzzle position for shots, start and stop of shooting, bursts, reloads and
 * charging, plus a looping clip on ShootingLoopAudioSource while shooting, which can start after a
 * delay. Most listeners are attached only when the matching play data is assigned. Unsetup
 * re-checks the same conditions to remove them, so those fields should not change between the two
 * calls.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class ComponentWeaponSystemMuzzleAudio : ComponentWeaponSystemMuzzleBase
{
    /// <summary>
    /// Set in OnFirstEnable. Every listener that plays at the muzzle position reads it, so it must
    /// be set before any event arrives.
    /// </summary>
    [NonSerialized] Transform _cachedTransform;

    [Header("Edit Time")]
    public AudioClipPlayData ShotFiredOneShotPlayData;
    /// <summary>
    /// Counts shots since the last enable and decides which shots get a one-shot clip.
    /// </summary>
    [NonSerialized] int _counterShotFiredOneShotCurrentCount;
    public int CounterShotFiredOneShotCount = 1;

    public AudioClipPlayData StartShootingOneShotPlayData;
    public AudioClipPlayData StopShootingOneShotPlayData;

    public AudioClipPlayData ShootingLoopPlayData;
    public AudioClipPlayData BurstingStartPlayData;
    public AudioClipPlayData BurstingDonePlayData;

    public AudioClipPlayData ReloadingPlayData;
    public AudioSource       ChargingStartAudioSource;
    public AudioClipPlayData ChargingStartPlayData;
    public AudioClipPlayData ChargingEndPlayData;
    public AudioClipPlayData ChargedMaxPlayData;
    public Boolean           StopChargingStartDataOnEnd;

    public Single StartShootingLoopDelay;

    public AudioSource ShootingLoopAudioSource;

    [Header("Reload Data - BURST NOT YET SUPPORTED")]
    public AudioClipPlayData BurstDoneReloadOneShotPlayData;
    /// <summary>
    /// When true, the reload delay is DelayFromBurstDoneToReload times the projectile's
    /// FinalDelayAfterClip. For example, 2 s × 0.5 gives 1 s.
    /// </summary>
    public Boolean IsFinalDelayPercentage = true;
    public Single DelayFromBurstDoneToReload;

    [NonSerialized] FiringPointProjectile _firingPointProjectile;
    [NonSerialized] Single _delayBeforeReload;
    [NonSerialized] WaitForSeconds _wfsReload;

    protected override void OnFirstEnable()
    {   
        base.OnFirstEnable();
        _cachedTransform = transform;
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        _counterShotFiredOneShotCurrentCount = 0;
    }

    public virtual void OnBurstDoneListener()
    {
        if (IsFinalDelayPercentage)
        {
            _delayBeforeReload = _firingPointProjectile.FinalDelayAfterClip * DelayFromBurstDoneToReload;
        }

        // A delay of zero or less plays the reload clip at once, with no coroutine.
        if (_delayBeforeReload <= 0f)
        {
            BurstDoneReloadOneShotPlayData.PlayClip(_cachedTransform.position);
        }
        else
        {
            // Started by name, as a string.
            StartCoroutine("DelayReload");
        }
    }

    IEnumerator DelayReload()
    {

        // In fixed-delay mode the first WaitForSeconds is cached and reused. In percentage mode a
        // new one is built each time, because the delay can differ per burst.
        if (!IsFinalDelayPercentage)
        {
            if (_wfsReload == null)
            {
                _wfsReload = new WaitForSeconds(_delayBeforeReload);
            }
        }
        else
        {
            _wfsReload = new WaitForSeconds(_delayBeforeReload);
        }

        yield return _wfsReload;
        BurstDoneReloadOneShotPlayData.PlayClip(_cachedTransform.position);
    }

    public virtual void OnShotFired()
    {
        if (ShotFiredOneShotPlayData)
        {
            // Plays on shots 0, N, 2N and so on of the counter. For example, with a count of 3 it
            // plays on the 1st, 4th and 7th shot after enabling. The counter advances even when no
            // clip plays.
            if (CounterShotFiredOneShotCount == 1 || ((_counterShotFiredOneShotCurrentCount % CounterShotFiredOneShotCount) == 0))
            {
                ShotFiredOneShotPlayData.PlayClip(_cachedTransform.position);
            }
            _counterShotFiredOneShotCurrentCount++;
        }
    }

    IEnumerator StartShootingDelayCoroutine()
    {
        yield return new WaitForSeconds(StartShootingLoopDelay);
        if (ShootingLoopPlayData)
        {
            ShootingLoopPlayData.PlayClip(ShootingLoopAudioSource);
        }
    }

    public virtual void OnStartShooting()
    {
        if (StartShootingOneShotPlayData)
        {
            StartShootingOneShotPlayData.PlayClip(_cachedTransform.position);
        }
        if (StartShootingLoopDelay <= 0f)
        {
            if (ShootingLoopPlayData)
            {
                ShootingLoopPlayData.PlayClip(ShootingLoopAudioSource);
            }
        }
        else
        {
            // Started by string name so that OnStopShooting can cancel it with the same name.
            StartCoroutine("StartShootingDelayCoroutine");
        }
    }

    public virtual void OnStopShooting()
    {
        // Cancels a pending delayed loop start, so the loop cannot begin after shooting has
        // already stopped.
        StopCoroutine("StartShootingDelayCoroutine");

        if (StopShootingOneShotPlayData)
        {
            StopShootingOneShotPlayData.PlayClip(_cachedTransform.position);
        }
        
        //NOTE: Stop?? e.g, Gatling / Plasma Machine Gun.
        if (ShootingLoopPlayData)
        {
            // The loop is stopped on its source only when loop play data exists, which is the same
            // condition used to start it.
            ShootingLoopAudioSource.Stop();
        }
    }

    void OnShootingChangedListener(Boolean startedShooting)
    {
        if (startedShooting)
        {
            // The start and stop handlers run only when at least one clip they could play is
            // assigned.
            if (StartShootingOneShotPlayData || ShootingLoopPlayData)
            {
                OnStartShooting();
            }
        }
        else
        {
            if (StopShootingOneShotPlayData || ShootingLoopPlayData)
            {
                OnStopShooting();
            }
        }
    }

    void OnShotFiredListener()
    {
        OnShotFired();
    }

    void OnStartChargingListener(ComponentWeaponSystem s)
    {
        if (ChargingStartAudioSource != null)
        {
            // A dedicated source is used when one is assigned, which lets OnEndChargingListener
            // stop this clip later. Otherwise the clip plays once at the muzzle.
            ChargingStartPlayData.PlayClip(ChargingStartAudioSource);
        }
        else
        {
            ChargingStartPlayData.PlayClip(_cachedTransform.position);
        }
    }

    void OnEndChargingListener(ComponentWeaponSystem s, Single f)
    {
        // The charging-start clip is cut off only when it plays on its own source and the flag
        // asks for it.
        if (ChargingStartAudioSource != null && StopChargingStartDataOnEnd)
        {
            ChargingStartAudioSource.Stop();
        }
        if (ChargingEndPlayData)
        {
            // The cast selects the AudioSource overload with no source.
            ChargingEndPlayData.PlayClip((AudioSource)null);
        }
    }

    void OnStateChangedListener(ComponentWeaponSystem.WeaponSystemState oldState, ComponentWeaponSystem.WeaponSystemState newState)
    {
        // Entering Bursting plays the start clip. Leaving Bursting plays the done clip. Leaving
        // Reloading plays the reload clip, so that sound marks the end of a reload.
        if (newState == ComponentWeaponSystem.WeaponSystemState.Bursting &&
            BurstingStartPlayData != null)
        {
            BurstingStartPlayData.PlayClip(_cachedTransform.position);
        }

        if (oldState == ComponentWeaponSystem.WeaponSystemState.Bursting)
        {
            if (BurstingDonePlayData)
            {
                BurstingDonePlayData.PlayClip(_cachedTransform.position);
            }
        }
        else if (oldState == ComponentWeaponSystem.WeaponSystemState.Reloading && ReloadingPlayData)
        {
            ReloadingPlayData.PlayClip(_cachedTransform.position);
        }
    }

    void OnMaxChargedListener(ComponentWeaponSystem cws)
    {
        // This listener is registered only when ChargedMaxPlayData is assigned.
        ChargedMaxPlayData.PlayClip(_cachedTransform.position);
    }

    public override void Setup(ComponentWeaponSystem ws)
    {
        ws.OnShootingChangedEvent.AddListener(OnShootingChangedListener);
        ws.OnShotFiredEvent.AddListener(OnShotFiredListener);
        // The state listener is attached only when at least one of the three clips it can play is
        // assigned.
        if (BurstingDonePlayData || ReloadingPlayData || BurstingStartPlayData)
        {
            ws.OnStateChanged.AddListener(OnStateChangedListener);
        }
        if (ChargingStartPlayData)
        {
            ws.OnStartCharging.AddListener(OnStartChargingListener);
        }
        // The end-charging listener is needed if either the charging-start clip may have to be
        // stopped or an end clip exists.
        if (ChargingStartPlayData || ChargingEndPlayData)
        {
            ws.OnEndCharging.AddListener(OnEndChargingListener);
        }
        if (ChargedMaxPlayData)
        {
            ws.OnMaxCharged.AddListener(OnMaxChargedListener);
        }
    }

    public override void Unsetup(ComponentWeaponSystem ws)
    {
        ws.OnShootingChangedEvent.RemoveListener(OnShootingChangedListener);
        ws.OnShotFiredEvent.RemoveListener(OnShotFiredListener);
        if (BurstingDonePlayData || ReloadingPlayData || BurstingStartPlayData)
        {
            ws.OnStateChanged.RemoveListener(OnStateChangedListener);
        }
        if (ChargingStartPlayData)
        {
            ws.OnStartCharging.RemoveListener(OnStartChargingListener);
        }
        if (ChargingStartPlayData || ChargingEndPlayData)
        {
            ws.OnEndCharging.RemoveListener(OnEndChargingListener);
        }
        if (ChargedMaxPlayData)
        {
            ws.OnMaxCharged.RemoveListener(OnMaxChargedListener);
        }
    }
}
