/*
 * Returns its own object to the Pool in the first frame in which none of the listed particle
 * systems, children included, is alive. An empty list despawns at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class ParticleSystemDespawnOnParticleDead : MonoBehaviour
{
    public List<ParticleSystem> Systems = new List<ParticleSystem>();


    private void Update()
    {
        bool isAlive = false;
        for (int i = 0; i < Systems.Count; i++)
        {
            isAlive |= Systems[i].IsAlive(true);
        }

        if(isAlive == false)
        {
            Pool.Instance.Despawn(transform);
        }
    }
}
