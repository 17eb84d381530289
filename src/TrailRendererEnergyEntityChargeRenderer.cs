/*
 * Applies an energized or non-energized gradient to every listed trail renderer, following the
 * energy events that the base renderer subscribes to.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrailRendererEnergyEntityChargeRenderer : AbstractEnergyEntityChangeRenderer
{
    [Header("TrailRendererEnergyEntityChangeRenderer")]
    public List<TrailRenderer> Trails = new List<TrailRenderer>();
    public Gradient GradientNonEnergized;
    public Gradient GradientEnergized;

    /// <summary>
    /// Sets colorGradient on each trail in list order; an empty list changes nothing.
    /// </summary>
    public void SetParticleColorOverLifetimeGradient(Gradient g)
    {
        for (int i = 0; i < Trails.Count; i++) {
            Trails[i].colorGradient = g;
        }
    }

    protected override void SetupInitialEnergized(bool isEnergized)
    {
        SetParticleColorOverLifetimeGradient(isEnergized ? GradientEnergized : GradientNonEnergized);
    }

    protected override void OnEnergyEmptyListener()
    {
        SetParticleColorOverLifetimeGradient(GradientNonEnergized);
    }

    protected override void OnEnergyFullListener()
    {
        SetParticleColorOverLifetimeGradient(GradientEnergized);
    }
}
