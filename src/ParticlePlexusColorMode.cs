/// <summary>
/// Plexus line color source: the line renderer, a particle's start or current color.
/// </summary>
public enum ParticlePlexusColorMode { LineRenderer, ParticleStart, ParticleCurrent }
