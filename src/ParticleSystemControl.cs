/*
 * Keeps a list of the particle systems on this object and its children, filled by the Cache
 * context-menu command. It switches emission on or off for all of them at once; turning it off
 * stops new particles while existing ones finish their lifetimes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemControl : MonoBehaviour {

	public List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();

	[ContextMenu("Cache")]
	public void CacheParticleSystems()
	{
		ParticleSystems = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
	}

	public void SetControlActive(bool value)
	{
		for(int j = 0; j < ParticleSystems.Count; ++j)
		{
			ParticleSystems[j].SetEmissionActive(value);
		}
	}
}
