/*
 * Scales the simulation speed of a set of particle systems and can put the old speeds back.
 * Systems and CachedScales are matched by index, so the expected order is CachePsComponents, then
 * CacheScales, then ApplyMultiplier, with RestoreCachedScales called later.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemSimulationSpeedChanger : MonoBehaviour
{
    public List<ParticleSystem> Systems = new List<ParticleSystem>();

    public List<float> CachedScales = new List<float>();

    public float SimulationSpeedMultiplier = 1f;

    public void CachePsComponents() {
        // Passing true includes inactive children as well as active ones.
        GetComponentsInChildren(true, Systems);
    }

    public void CacheScales() {
        CachedScales.Clear();
        for (int i = 0; i < Systems.Count; i++) {
            CachedScales.Add(Systems[i].main.simulationSpeed);
        }
    }

    public void RestoreCachedScales() {
        // If the counts differ, nothing is restored and only a warning is logged.
        if (CachedScales != null && CachedScales.Count == Systems.Count) {
            for (int i = 0; i < Systems.Count; i++) {
                var main = Systems[i].main;
                main.simulationSpeed = CachedScales[i];
            }
        }else{
            Debug.LogWarning("Cached scale count != Systems count", gameObject);
        }
    }

    public void ApplyMultiplier() {
        for (int i = 0; i < Systems.Count; i++) {
            var main = Systems[i].main;
            // Multiplies the current speed, so repeated calls compound: a multiplier of 2 applied
            // twice turns a speed of 1 into 4.
            main.simulationSpeed *= SimulationSpeedMultiplier;
        }
    }
}
