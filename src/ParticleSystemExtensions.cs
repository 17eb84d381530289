/*
 * Wrappers for particle system module settings: each module struct is a handle to the system, so
 * assigning through a local copy changes the system itself.
 */
using UnityEngine;

public static class ParticleSystemExtensions
{
	public static void SetEmissionActive(this ParticleSystem ps, bool enabled)
	{
		var emission = ps.emission;
		emission.enabled = enabled;
	}

	public static void SetMainColor(this ParticleSystem ps, Color color)
	{
		var main = ps.main;
		main.startColor = color;
	}

	public static Color GetMainColor(this ParticleSystem ps)
	{
		var main = ps.main;
		return main.startColor.color;
	}
}
