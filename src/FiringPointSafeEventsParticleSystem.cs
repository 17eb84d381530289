/*
 * Drives a particle system from a firing point's events, wired once on first enable according to
 * SafeEventType. In ShotFired mode, each OnShotFired emits a fixed burst. In StartStop mode, a
 * start activates the systems and can also play them, and a stop halts emission while live
 * particles finish. With UseTimeout, TimeoutCoroutine counts CurrentTimeout up to
 * TimeoutSecondsInConsecutiveStartShooting, and start events that arrive while it counts do not
 * reactivate the systems. Every enable and disable resets emission through SetEmission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FiringPointSafeEventsParticleSystem : FiringPointSafeEventsBase
{
    [Header("Edit Or Runtime")]
    public ParticleSystem ParticleSystem;
    /// <summary>
    /// Filled on the first SetEmission call with DoStopChildrenEmission set, then reused;
    /// GetComponentsInChildren also includes the system on this object.
    /// </summary>
    List<ParticleSystem> _childSystems;

    [Header("Edit Time")]
    public FiringPointSafeEventType SafeEventType = FiringPointSafeEventType.ShotFired;

    [Header("Shot Fired Mode - Edit or Runtime")]
    public int ParticleEmitCountOnShotFired = 1;

    [Header("Start Stop Mode - Edit or Runtime")]
    public bool PlayParticleSystemOnStartShooting = true;
    public bool UseTimeout;
    public float TimeoutSecondsInConsecutiveStartShooting = 1f;
    public bool DoStopChildrenEmission = true;

    [Header("Read-Only")]
    public float CurrentTimeout;
    Coroutine _timeoutCoroutine;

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

        // Subscription happens only here, so changing SafeEventType after the first enable rewires
        // nothing.
        if (SafeEventType == FiringPointSafeEventType.ShotFired)
        {
            FiringPoint.OnShotFired.AddListener(OnShotFired);
        }
        else if (SafeEventType == FiringPointSafeEventType.StartStop)
        {
            FiringPoint.OnStartShooting.AddListener(OnStartShooting);
            FiringPoint.OnStopShooting.AddListener(OnStopShooting);
        }
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        SetEmission(false);
    }

    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        SetEmission(false);

        // Stopping the count clears the handle, so the next start event activates at once and
        // restarts counting from 0.
        if (UseTimeout)
        {
            CoroutineHandle(false);
        }
    }

    void CoroutineHandle(bool start)
    {
        if (start)
        {
            _timeoutCoroutine = StartCoroutine(TimeoutCoroutine());
        }
        else if (_timeoutCoroutine != null)
        {
            StopCoroutine(_timeoutCoroutine);
            _timeoutCoroutine = null;
        }
    }

    /// <summary>
    /// Adds frame time until the limit is reached, then clears its own handle; a 1 s limit at 60
    /// fps takes about 60 frames.
    /// </summary>
    IEnumerator TimeoutCoroutine()
    {
        while (true)
        {
            if (CurrentTimeout < TimeoutSecondsInConsecutiveStartShooting)
            {
                CurrentTimeout = CurrentTimeout + Time.deltaTime;
                yield return null;
            }
            else
            {
                break;
            }
        }

        CoroutineHandle(false);
    }

    public void SetEmission(bool enabled)
    {
        enabled = FiringPoint.IsShooting;

        var emission = ParticleSystem.emission;
        emission.enabled = enabled;

        if (DoStopChildrenEmission)
        {
            // The child list is built once; systems added under this object later are not picked
            // up.
            if (_childSystems == null)
            {
                _childSystems = new List<ParticleSystem>();
                GetComponentsInChildren(_childSystems);
            }

            for (int i = 0; i < _childSystems.Count; i++)
            {
                var childEmission = _childSystems[i].emission;
                childEmission.enabled = enabled;
            }
        }
    }

    public virtual void OnShotFired(FiringPointBase fp)
    {
        ParticleSystem.Emit(ParticleEmitCountOnShotFired);
    }

    /// <summary>
    /// The first start activates the systems and begins counting, and later starts are ignored
    /// while the count runs. For example, with a 1 s limit, starts at 0 s and 0.4 s activate once,
    /// and a start at 1.2 s activates again.
    /// </summary>
    public virtual void OnStartShooting(FiringPointBase fp)
    {
        if (UseTimeout)
        {
            if (_timeoutCoroutine != null)
            {
                if (CurrentTimeout >= TimeoutSecondsInConsecutiveStartShooting)
                {
                    ActivateSystems();
                    CurrentTimeout = 0f;
                }
            }
            else
            {
                ActivateSystems();
                CurrentTimeout = 0f;
                CoroutineHandle(true);
            }
        }
        else
        {
            ActivateSystems();
        }
    }

    void ActivateSystems()
    {
        SetEmission(true);
        if (PlayParticleSystemOnStartShooting)
        {
            ParticleSystem.Play();
        }
    }

    /// <summary>
    /// StopEmitting halts new particles on this system and its children but lets live ones fade
    /// out.
    /// </summary>
    public virtual void OnStopShooting(FiringPointBase fp)
    {
        ParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    public enum FiringPointSafeEventType
    {
        StartStop,
        ShotFired
    }
}
