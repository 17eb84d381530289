/*
 * SoloThisParticleSystem leaves emission on only for the particle system on this object. It turns
 * emission off for all others among its descendants, its ancestors and everything under its
 * parent, including siblings' subtrees. EnableAll switches the same set back on.
 */
using UnityEngine;

public class ToggleParticleSystemChildren : MonoBehaviour {

	public void SoloThisParticleSystem()
	{
		// If this object has no particle system, this is null and every system found gets emission
		// turned off.
		var thisPS = GetComponent<ParticleSystem>();
		foreach(var ps in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			ps.SetEmissionActive(ps == thisPS);
		}

		foreach (var ps in gameObject.GetComponentsInParent<ParticleSystem>())
		{
			ps.SetEmissionActive(ps == thisPS);
		}

		if (transform.parent != null)
		{
			foreach (var ps in transform.parent.GetComponentsInChildren<ParticleSystem>())
			{
				ps.SetEmissionActive(ps == thisPS);
			}
		}
	}

	public void EnableAll()
	{
		foreach (var ps in gameObject.GetComponentsInChildren<ParticleSystem>())
		{
			ps.SetEmissionActive(true);
		}

		foreach (var ps in gameObject.GetComponentsInParent<ParticleSystem>())
		{
			ps.SetEmissionActive(true);
		}

		if (transform.parent != null)
		{
			foreach (var ps in transform.parent.GetComponentsInChildren<ParticleSystem>())
			{
				ps.SetEmissionActive(true);
			}
		}
	}
}
