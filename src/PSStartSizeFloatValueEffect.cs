/*
 * Drives a particle system's start size from a float: Trigger maps the base class's SampleValue
 * into StartSizeRange.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class PSStartSizeFloatValueEffect : AbstractFloatValueEffect
{
	[Header("PSStartSizeFloatValueEffect")]
	public ParticleSystem MyParticleSystem;

	public Vector2 StartSizeRange = new Vector2(0f, 1f);

	[ContextMenu("CacheStartSizeFromSystem")]
	void CacheStartSizeFromSystem()
	{
		StartSizeRange.x = 0f;
		StartSizeRange.y = MyParticleSystem.main.startSizeMultiplier;
	}

	void Reset()
	{
		MyParticleSystem = GetComponent<ParticleSystem>();
	}

	public override void Trigger(float value)
	{
		// For example, a range of 0..2 with a sample of 0.5 gives 1; Lerp clamps samples to 0..1.
		float finalValue = Mathf.Lerp(StartSizeRange.x, StartSizeRange.y, SampleValue(value));

		// MainModule is a struct view, so the write still reaches the particle system.
		ParticleSystem.MainModule em = MyParticleSystem.main;
		em.startSizeMultiplier = finalValue;
	}
}
