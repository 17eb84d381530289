/*
 * Drives a particle system's emission rate from a float: Trigger maps the base class's SampleValue
 * into EmissionRateRange.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class PSEmissionRateFloatValueEffect : AbstractFloatValueEffect
{
	[Header("PSEmissionRateFloatValueEffect")]
	public ParticleSystem MyParticleSystem;

	public Vector2 EmissionRateRange = new Vector2(0f, 1f);

	[ContextMenu("CacheEmissionRateFromSystem")]
	void CacheEmissionRateFromSystem()
	{
		EmissionRateRange.x = 0f;
		EmissionRateRange.y = MyParticleSystem.emission.rateOverTimeMultiplier;
	}

	void Reset()
	{
		MyParticleSystem = GetComponent<ParticleSystem>();
	}

	public override void Trigger(float value)
	{
		// For example, a range of 0..20 with a sample of 0.25 gives 5; Lerp clamps samples to
		// 0..1.
		float finalValue = Mathf.Lerp(EmissionRateRange.x, EmissionRateRange.y, SampleValue(value));

		// EmissionModule is a struct view onto the system, so writing to the copy still changes
		// the particle system.
		ParticleSystem.EmissionModule em = MyParticleSystem.emission;
		em.rateOverTimeMultiplier = finalValue;
	}
}
