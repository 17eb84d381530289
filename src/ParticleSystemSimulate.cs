/*
 * Drives a particle system's playback position itself. Each frame it clears the system and
 * re-simulates it from the start to a tracked time. A positive speed moves that time forward from
 * zero. A speed of zero or below (the default is -1) moves it backward from the duration, wrapping
 * around with a new random seed. An optional delay holds the start, and unscaled time keeps it
 * running while the game is paused.
 */
using UnityEngine;

/// <summary>
/// Simulates periodically a particle system to avoid particle systems freezing in time.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemSimulate : MonoBehaviour
{
	public ParticleSystem System;
	public bool UseUnscaledTime;
	public float SimulationSpeed = -1f;
	public float SimulationDelay;

	private float _duration;
	private float _currentTime;
	private float _currentSimulationDelay;

	private void Reset()
	{
		System = GetComponent<ParticleSystem>();
	}

	private void OnEnable()
	{
		var mainModule = System.main;
		_duration = mainModule.duration;
		if (SimulationSpeed > 0f)
		{
			_currentTime = 0f;
		}
		else
		{
			_currentTime = _duration;
		}

		_currentSimulationDelay = SimulationDelay;
	}

	private void Update()
	{
		// With scaled time and a time scale of zero, nothing is re-simulated, so the system holds
		// its current frame.
		if (UseUnscaledTime || Time.timeScale > 0f)
		{
			float deltaTime = UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			if (_currentSimulationDelay > 0f)
			{
				_currentSimulationDelay -= deltaTime;
				if (_currentSimulationDelay < 0f)
				{
					// Only the part of the frame left after the delay is used: a delay of 0.01 and
					// a frame of 0.016 advance the time by 0.006.
					deltaTime = Mathf.Abs(_currentSimulationDelay);
				}
				else
				{
					return;
				}
			}

			deltaTime *= SimulationSpeed;
			if (SimulationSpeed > 0f)
			{
				_currentTime += deltaTime;
			}
			else
			{
				// Wraps time that goes below zero back into the duration: with a duration of 2 and
				// a time of 0.1, a step of -0.3 gives -0.2, which becomes 1.8, and a step that
				// reaches -5.5 becomes 2 minus 1.5, or 0.5.
				float simulateTime = _currentTime + deltaTime;
				if (simulateTime < 0f)
				{
					if (Mathf.Abs(simulateTime) > _duration)
					{
						simulateTime = Mathf.Repeat(Mathf.Abs(simulateTime), _duration);
						simulateTime = -simulateTime;
					}

					simulateTime = _duration + simulateTime;
					System.randomSeed = (uint)Random.Range(0, 4294967295f);
				}

				_currentTime = simulateTime;
			}

			// Clearing and then simulating with restart rebuilds the whole state at _currentTime.
			// Child systems are not simulated because withChildren is false.
			System.Clear();
			System.Simulate(_currentTime, false, true);
		}
	}
}
