/*
 * Records the most particles alive at once while the component is enabled and reports the result
 * as a warning when it is disabled. OnEnable finds the system, sizes a particle buffer to
 * maxParticles and zeroes the peak. LateUpdate samples the live count every frame. If no particle
 * system is found, the component logs an error and removes itself.
 */
using UnityEngine;

public class AutoParticleSystemTrackMaxCountRuntime : MonoBehaviour
{
	public ParticleSystem PS;
	private ParticleSystem.Particle[] _particles;

	public int MaxAliveCount;

	private void Reset()
	{
		Debug.Log("Reset");
		PS = GetComponent<ParticleSystem>();
	}

	private void OnEnable()
	{
		Debug.Log("OnEnable");
		if (PS == null)
		{
			PS = GetComponent<ParticleSystem>();
		}
		if(PS == null)
		{
			Debug.LogError("No ParticleSystem on object \"" + gameObject.name + "\"", gameObject);
			Destroy(this);
			return;
		}
		// The buffer is sized once here, so if maxParticles is raised later, the counts are capped
		// at this length.
		_particles = new ParticleSystem.Particle[PS.main.maxParticles];
		MaxAliveCount = 0;
	}

	private void LateUpdate()
	{
		if (PS != null)
		{
			int aliveCount = PS.GetParticles(_particles);
			if (aliveCount > MaxAliveCount)
			{
				MaxAliveCount = aliveCount;
			}
		}
	}

	private void OnDisable()
	{
		if (PS != null)
		{
			Debug.LogWarning(
				"Object \"" + gameObject.name + " max particles: " + MaxAliveCount + " / " + PS.main.maxParticles,
				gameObject);
		}
	}
}
