/*
 * An edit-mode tool that steps a particle system by hand and records the most particles alive at
 * once during a run. SetSimulating(true) zeroes the clock, sets an end time and clears the peak.
 * Each Update then advances the system by a scaled time step and reads its live particles into a
 * buffer sized to maxParticles. It keeps the highest count and stops once the accumulated time
 * reaches the end time. ResetSimulation rewinds the system to its start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoParticleSystemEstimateMaxCount : MonoBehaviour
{
	public ParticleSystem PS;
	public bool SimulateWithChildren;
	public bool SimulateFixedTimeStep;
	[Header("Options")]
	public int SampleCount = 100;
	public float SimulationTimeScale = 1f;
	/// <summary>
	/// Starts at int.MinValue so the first sampled count always replaces it; SetSimulating(true)
	/// sets it back to this value for each new run.
	/// </summary>
	public int MaxAliveCount = int.MinValue;

	[Header("Edit Time Run Variables")]
	public bool IsSimulationStarted;
	public bool IsSimulating;
	public float SimulateEndTime;
	public float SimulateCurrentTime;

	private ParticleSystem.Particle[] _particles;

	[Header("Edit Time Simulation Move Variables")]
	public float Speed = 10f;

	[Header("Debug Output")]
	public int CurrentSetMaxCount;
	public int AliveCount;

	private void Reset()
	{
		PS = GetComponent<ParticleSystem>();
	}

	public void Estimate(ParticleSystem ps)
	{
		if (ps != null)
		{
			Estimate(ps, SampleCount);
		}
		else
		{
			Debug.LogError("PS is null! No estimation.");
		}
	}

	public void ResetSimulation()
	{
		if (PS != null)
		{
			// A time of zero with restart set to true rewinds the system to its beginning without
			// advancing it.
			PS.Simulate(0f, SimulateWithChildren, true, SimulateFixedTimeStep);
		}
	}

	public void SetSimulating(bool value)
	{
		if (PS != null)
		{
			if (value)
			{
				SimulateCurrentTime = 0f;
				// A looping system gets extra time for its last particles to die out: a duration
				// of 5 with start lifetimes up to 2 ends the run at 7. A non-looping system stops
				// at its duration.
				SimulateEndTime = PS.main.loop
					? PS.main.duration + ParticleSystemSpecialUtilities.EstimateMaxValue(PS.main.startLifetime, SampleCount)
					: PS.main.duration;
				IsSimulationStarted = true;
				MaxAliveCount = int.MinValue;
				CurrentSetMaxCount = PS.main.maxParticles;
			}

			// Passing false only stops the stepping, so the peak, the times and the last alive
			// count stay readable in the inspector.
			IsSimulating = value;
		}
	}

	private void Update()
	{
		if (IsSimulating && PS != null)
		{
			// With a fixed time step, every frame advances by the same amount whatever the real
			// frame time is.
			var deltaTime = SimulateFixedTimeStep ? Time.fixedDeltaTime : Time.deltaTime;
			deltaTime *= SimulationTimeScale;
			// Restart is false, so each call continues from where the previous frame left off.
			PS.Simulate(deltaTime, SimulateWithChildren, false, SimulateFixedTimeStep);

			if (_particles == null)
			{
				// GetParticles fills no more than the array length, so the buffer has to match
				// maxParticles; it is resized when that setting changes during a run.
				_particles = new ParticleSystem.Particle[PS.main.maxParticles];
			}
			else if (_particles.Length != PS.main.maxParticles)
			{
				System.Array.Resize(ref _particles, PS.main.maxParticles);
			}

			AliveCount = PS.GetParticles(_particles);
			if (IsSimulationStarted)
			{
				if (AliveCount > MaxAliveCount)
				{
					MaxAliveCount = AliveCount;
				}

				// The clock counts simulated time rather than real time: at a time scale of 2 with
				// 0.016 s frames it gains 0.032 per frame, so an end time of 7 is reached after
				// about 219 frames.
				SimulateCurrentTime += deltaTime;
				if (SimulateCurrentTime >= SimulateEndTime)
				{
					SetSimulating(false);
				}
			}
		}
	}

	public void Estimate(ParticleSystem ps, int sampleCount)
	{
		var mainModule = ps.main;
		int origMaxCount = mainModule.maxParticles;
		float startLifeTimeEstimate = mainModule.startLifetime.EstimateMaxValue() * mainModule.startLifetimeMultiplier;
		bool loop = mainModule.loop;
		float duration = mainModule.duration;
		var emission = ps.emission;
		var bursts = new ParticleSystem.Burst[emission.burstCount];
		int burstCount = emission.GetBursts(bursts);

		float emissionRateOverDistance = emission.rateOverDistance.EstimateMaxValue() * emission.rateOverDistanceMultiplier;
		float emissionRateOverTime = emission.rateOverTime.EstimateMaxValue() * emission.rateOverTimeMultiplier;

		int estimateMaxCount = 0;
		Debug.Log("Estimate = " + estimateMaxCount + " original = " + origMaxCount);
	}
}
