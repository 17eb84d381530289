/*
 * Activation for particle systems. Activate turns emission on and plays, Stop only turns emission
 * off so live particles can finish, and Deactivate turns emission off and stops with clearing,
 * which removes live particles at once.
 */
using System.Collections.Generic;

using UnityEngine;

public class RendererActivatorParticleSystem : RendererActivator
{
	public List<ParticleSystem> Systems = new List<ParticleSystem>();

	public void CacheSystems()
	{
		// Fills the list with particle systems on this object and its children, inactive ones
		// included, replacing its previous contents.
		GetComponentsInChildren(true, Systems);
	}

	public void SetSystemsEmission(bool value)
	{
		for (int i = 0; i < Systems.Count; i++)
		{
			Systems[i].SetEmissionActive(value);
		}
	}

	public override void Activate()
	{
		base.Activate();

		for (int i = 0; i < Systems.Count; i++)
		{
			Systems[i].SetEmissionActive(true);
			// Play(false) and Stop(false, ...) act on each listed system only and not on its
			// children, since children are already in the list themselves.
			Systems[i].Play(false);
		}
	}

	public override void Stop()
	{
		base.Stop();

		for (int i = 0; i < Systems.Count; i++)
		{
			Systems[i].SetEmissionActive(false);
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();

		for (int i = 0; i < Systems.Count; i++)
		{
			Systems[i].SetEmissionActive(false);
			Systems[i].Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
	}
}
