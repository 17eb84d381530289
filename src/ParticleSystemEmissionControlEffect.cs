/*
 * Cycles emission of the listed particle systems on and off in a coroutine started by Trigger.
 * There is a random initial delay, then random active and inactive spans, each drawn from its
 * Vector2 range. Stop ends the loop by name. Disabling can also switch emission off.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Target effect for controlling the emission of multiple, child, particlSystems
/// </summary>
public class ParticleSystemEmissionControlEffect : Belvaren.Systems.TriggerEffect.AbstractEffect
{

    public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();
    public Vector2 InitialDelay = Vector2.zero;
    
    public Vector2 ActiveDelay = Vector2.zero;
    public Vector2 InactiveDelay = Vector2.zero;

    public bool DeactivateEmissionOnDisable = true;
    
    protected override void OnEachDisable()
    {
        base.OnEachDisable();

        if (DeactivateEmissionOnDisable)
        {
            SetEmissionActive(ParticleSystems, false);
        }
    }

    public override void Trigger(GameObject gameObject)
    {
        // The coroutine is started by name so that Stop can end it by name. Each Trigger call
        // starts another loop.
        this.StartCoroutine("EmissionControlCRT");
    }

    void SetEmissionActive(List<ParticleSystem> systems, bool value)
    {
        for (int i = 0; i < systems.Count; i++)
        {
            systems[i].SetEmissionActive(value);
        }
    }

    public void Stop()
    {
        this.StopCoroutine("EmissionControlCRT");
    }

    public void CacheComponents()
    {
        ParticleSystems.Clear();
        // Rebuilds the list from every ParticleSystem on this object and its children, including
        // inactive ones.
        GetComponentsInChildren(true, ParticleSystems);
    }
    
    IEnumerator EmissionControlCRT()
    {
        float initialDelay = InitialDelay.Random();

        // A zero delay skips the wait entirely.
        if (initialDelay > 0)
        {
            yield return new WaitForSeconds(initialDelay);
        }

        // The loop never exits by itself; only Stop or the object shutting down ends it.
        while (true)
        {
            SetEmissionActive(ParticleSystems, true);
            yield return new WaitForSeconds(ActiveDelay.Random());
            SetEmissionActive(ParticleSystems, false);
            yield return new WaitForSeconds(InactiveDelay.Random());
        }
    }
}
