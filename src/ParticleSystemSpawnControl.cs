/*
 * Keeps a pooled particle effect silent until shortly after it is spawned. Enabling the object
 * clears and stops the particles and turns emission off. The pool then broadcasts OnSpawned, which
 * starts StartPS; StartPS waits two frames, then turns emission on and plays. OnDespawned cancels
 * a pending start and stops and clears the particles. Both handlers fall back to GetComponent when
 * no system is assigned.
 */
using System.Collections;
using UnityEngine;

public class ParticleSystemSpawnControl : MonoBehaviour
{
    public ParticleSystem ParticleSystem;

    private void OnEnable()
    {
        if(ParticleSystem)
        {
            ParticleSystem.Clear(true);
            ParticleSystem.Stop(true);
            SetEmission(false);
        }
        
    }

    private void SetEmission(bool enabled)
    {
        var m = ParticleSystem.emission;
        m.enabled = enabled;
    }

    void OnSpawned()
    {
        if (ParticleSystem == null)
        {
            ParticleSystem = GetComponent<ParticleSystem>();
        }

        StartCoroutine("StartPS");
    }

    private IEnumerator StartPS()
    {
        for (int i = 0; i < 2; ++i)
        {
            yield return null;
        }

        SetEmission(true);
        ParticleSystem.Play(true);
    }

    void OnDespawned()
    {
        if (ParticleSystem == null)
        {
            ParticleSystem = GetComponent<ParticleSystem>();
        }

        if (ParticleSystem != null)
        {
            StopCoroutine("StartPS");
            ParticleSystem.Stop(true);
            ParticleSystem.Clear(true);
        }
    }
}
