/*
 * Plays weapon sounds from a firing point's events: a one-shot for each shot fired, one-shots when
 * shooting starts and stops, and a loop on a dedicated AudioSource while shooting. Projectile
 * firing points also get a reload sound after each burst. OnFirstEnable subscribes only to events
 * that have some clip assigned. The loop can start after StartShootingLoopDelay through a
 * coroutine that stopping cancels, and one-shots play at this transform's position.
 */
using System.Collections;
using UnityEngine;

public class FiringPointSafeEventsAudio : FiringPointSafeEventsBase
{
    private Transform _cachedTransform;
    [Header("Edit Time")] public AudioClipPlayData ShotFiredOneShotPlayData;
    public AudioClipPlayData StartShootingOneShotPlayData;
    public AudioClipPlayData StopShootingOneShotPlayData;
    public AudioClipPlayData ShootingLoopPlayData;

    public float StartShootingLoopDelay;
    public AudioSource ShootingLoopAudioSource;

    [Header("Reload Data")]
    public AudioClipPlayData BurstDoneReloadOneShotPlayData;
    public float DelayFromBurstDoneToReload;
    /// <summary>
    /// When true, DelayFromBurstDoneToReload multiplies the projectile's FinalDelayAfterClip; when
    /// false it is a delay in seconds. For example, 0.5 with a final delay of 2 seconds waits 1
    /// second.
    /// </summary>
    public bool IsFinalDelayPercentage = true;

    private FiringPointProjectile _firingPointProjectile;


    private float _delayBeforeReload;
    private WaitForSeconds _wfsReload;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _cachedTransform = transform;

        if (ShotFiredOneShotPlayData)
        {
            FiringPoint.OnShotFired.AddListener(OnShotFired);
        }

        if (StartShootingOneShotPlayData || ShootingLoopPlayData)
        {
            FiringPoint.OnStartShooting.AddListener(OnStartShooting);
        }

        if (StopShootingOneShotPlayData || ShootingLoopPlayData)
        {
            FiringPoint.OnStopShooting.AddListener(OnStopShooting);
        }
        // The reload sound is hooked only when the firing point is a FiringPointProjectile, since
        // OnBurstDone and FinalDelayAfterClip come from that type.
        if (BurstDoneReloadOneShotPlayData != null && FiringPoint is FiringPointProjectile)
        {
            _firingPointProjectile = FiringPoint as FiringPointProjectile;
            _firingPointProjectile.OnBurstDone.AddListener(OnBurstDoneListener);
        }
    }

    public virtual void OnBurstDoneListener()
    {
        if(IsFinalDelayPercentage) _delayBeforeReload = _firingPointProjectile.FinalDelayAfterClip * DelayFromBurstDoneToReload;
        else _delayBeforeReload = DelayFromBurstDoneToReload;
        // A delay of zero or less plays the reload sound at once without starting a coroutine.
        if (_delayBeforeReload <= 0f)
        {
            BurstDoneReloadOneShotPlayData.PlayClip(_cachedTransform.position);
        }
        else
        {
            StartCoroutine("DelayReload");
        }
    }

    private IEnumerator DelayReload()
    {
        // A fixed delay builds its WaitForSeconds once and reuses it. A percentage delay is
        // recomputed from FinalDelayAfterClip on each burst, so its wait is rebuilt every time.
        if (!IsFinalDelayPercentage)
        {
            if(_wfsReload==null) _wfsReload = new WaitForSeconds(_delayBeforeReload);
        }
        else
        {
            _wfsReload = new WaitForSeconds(_delayBeforeReload);
        }
        yield return _wfsReload;
        BurstDoneReloadOneShotPlayData.PlayClip(_cachedTransform.position);
    }

    public virtual void OnShotFired(FiringPointBase fp)
    {
        if (ShotFiredOneShotPlayData)
        {
            ShotFiredOneShotPlayData.PlayClip(_cachedTransform.position);
        }
    }

    private IEnumerator StartShootingDelayCoroutine()
    {
        yield return new WaitForSeconds(StartShootingLoopDelay);
        if (ShootingLoopPlayData)
        {
            ShootingLoopPlayData.PlayClip(ShootingLoopAudioSource);
        }
    }

    public virtual void OnStartShooting(FiringPointBase fp)
    {
        if (StartShootingOneShotPlayData)
        {
            StartShootingOneShotPlayData.PlayClip(_cachedTransform.position);
        }

        if (StartShootingLoopDelay <= 0)
        {
            if (ShootingLoopPlayData)
            {
                ShootingLoopPlayData.PlayClip(ShootingLoopAudioSource);
            }
        }
        else
        {
            // The coroutine is started by name so that OnStopShooting can cancel it with
            // StopCoroutine using the same name.
            StartCoroutine("StartShootingDelayCoroutine");
        }
    }

    public virtual void OnStopShooting(FiringPointBase fp)
    {
        // Cancels a pending delayed loop start, so the loop cannot begin after shooting has
        // already stopped.
        StopCoroutine("StartShootingDelayCoroutine");

        if (StopShootingOneShotPlayData)
        {
            StopShootingOneShotPlayData.PlayClip(_cachedTransform.position);
        }

        if (ShootingLoopPlayData)
        {
            ShootingLoopAudioSource.Stop();
        }
    }
}
