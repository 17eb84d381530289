/*
 * Swaps a particle system's colour-over-lifetime gradient between an energized and a non-energized
 * gradient as the base renderer's events arrive.
 */
using UnityEngine;

public class ParticleSystemEnergyEntityChangeRenderer : AbstractEnergyEntityChangeRenderer
{
    [Header("ParticleSystemEnergyEntityChangeRenderer")]
    public ParticleSystem PS;
    public Gradient GradientNonEnergized;
    public Gradient GradientEnergized;
    
    public void SetParticleColorOverLifetimeGradient(Gradient g)
    {
        // The module and MinMaxGradient are structs; the module writes through to the particle
        // system, but the gradient copy must be assigned back or the change is lost.
        ParticleSystem.ColorOverLifetimeModule colorOverLifetimeModule = PS.colorOverLifetime;
        ParticleSystem.MinMaxGradient minMaxGradient = colorOverLifetimeModule.color;
        minMaxGradient.gradient = g;
        colorOverLifetimeModule.color = minMaxGradient;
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
