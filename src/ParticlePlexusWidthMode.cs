/// <summary>
/// Plexus line width source: a custom value, the line renderer, or the current particle.
/// </summary>
public enum ParticlePlexusWidthMode { Custom, LineRenderer, ParticleCurrent }
