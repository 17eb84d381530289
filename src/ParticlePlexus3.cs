using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticlePlexus3 : MonoBehaviour
{
	ParticleSystem _particleSystem;
	ParticleSystem.Particle[] _particles;
	ParticleSystem.MainModule _particleSystemMainModule;

	public LineRenderer LineRendererPrefab;
	Transform _myTransform;

	[Header("Custom Simulation Properties")]
	public bool UseCustomSimulation = false;

	public float MaxDistance = 1.0f;								// Defines how close two particles should be before being connected by a line.

	public int MaxConnections = 5;                                  // Defines how many times a particle can be connected.

	public int MaxLineRenderers = 100;                              // The max amount of line renderers that can be instantiated.

	List<LineRenderer> lineRenderers = new List<LineRenderer>();    // Active line renderers.

	ParticlePlexusColorMode _oldColorMode;
	[Header("Color Properties")]
	public ParticlePlexusColorMode ColorMode = ParticlePlexusColorMode.ParticleCurrent;

	ParticlePlexusWidthMode _oldWidthMode;
	[Header("Width Properties")]
	public ParticlePlexusWidthMode WidthMode = ParticlePlexusWidthMode.LineRenderer;
	public float CustomWidth = 1.0f;

	public float SimulationDelta = 0.05f;

	public int SimulationFrame = 1;

	public bool UseSimulationFrameForDelta = true;


	void OnEnable()
	{
		_myTransform = transform;
		_particleSystem = GetComponent<ParticleSystem>();
		_particleSystemMainModule = _particleSystem.main;

		_oldColorMode = ColorMode;
		_oldWidthMode = WidthMode;
	}

	void OnDisable()
	{
		// Destroy all line renderer instances.
		for (int i = lineRenderers.Count, l = 0; l < i; l++)
			Destroy(lineRenderers[l].gameObject);

		lineRenderers.Clear();                                      // Clear all line renderer active references.
		// Dropping the buffer forces LateUpdate to allocate a fresh one on the next enable.
		_particles = null;                                            // Remove reference track of the system's particles as well (will be recreated in updates).
	}

	void LateUpdate()
	{
		// The buffer is sized to the system's particle capacity, so GetParticles can always hand
		// back every live particle.
		int maxParticles = _particleSystemMainModule.maxParticles;                                                        // Allocate enough space for all particles.

		if (_particles == null ||
			_particles.Length != maxParticles)
		{
			if (_particles == null)
				_particles = new ParticleSystem.Particle[maxParticles];
			else
				Array.Resize(ref _particles, maxParticles);
		}

		// With SimulationFrame 3, the system is advanced only on every third frame, by deltaTime*3
		// or by deltaTime*SimulationDelta. A SimulationFrame of 0 makes the modulo throw.
		if (UseCustomSimulation &&
			Time.frameCount % SimulationFrame == 0)
			_particleSystem.Simulate((Time.deltaTime * (UseSimulationFrameForDelta ? SimulationFrame : SimulationDelta)), true, false, false);

		int numberOfActiveLineRenderers = 0;                                            // Keep track of how many line renderers we use per update.

		int numberOfLineRenderers = lineRenderers.Count;

		// Trims the pool when MaxLineRenderers was lowered at runtime. A negative limit is first
		// clamped to 0 so the RemoveRange below gets a valid start index.
		if (numberOfLineRenderers > MaxLineRenderers)
		{
			if (MaxLineRenderers < 0)
				MaxLineRenderers = 0;

			// Destroy redundant line renderer instances and let the garbage collector handle the rest.
			for (int anyRemovedLineRenderer = MaxLineRenderers; anyRemovedLineRenderer < numberOfLineRenderers; anyRemovedLineRenderer++)
				Destroy(lineRenderers[anyRemovedLineRenderer].gameObject);

			// Remove the references directly from the parallel list to avoid unnecessary disable checks in loop below.
			int numberOfRemovedLineRenderers = (numberOfLineRenderers - MaxLineRenderers);
			lineRenderers.RemoveRange(MaxLineRenderers, numberOfRemovedLineRenderers);

			numberOfLineRenderers -= numberOfRemovedLineRenderers;
		}

		// With zero connections or zero renderers nothing is drawn, and the loop at the end
		// disables every pooled line.
		if (MaxConnections > 0 &&
			MaxLineRenderers > 0)
		{
			// Validate color mode.
			if (_oldColorMode != ColorMode)
			{
				_oldColorMode = ColorMode;

				if (ColorMode == ParticlePlexusColorMode.LineRenderer)
				{
					Color startColor = LineRendererPrefab.startColor;
					Color endColor = LineRendererPrefab.endColor;

					Gradient gradient = LineRendererPrefab.colorGradient;

					for (int i = 0; i < numberOfLineRenderers; i++)
					{
						LineRenderer lineRenderer = lineRenderers[i];

						lineRenderer.startColor = startColor;
						lineRenderer.endColor = endColor;

						lineRenderer.colorGradient = gradient;
					}
				}
			}

			// Validate width mode.
			if (_oldWidthMode != WidthMode)
			{
				_oldWidthMode = WidthMode;

				if (WidthMode == ParticlePlexusWidthMode.LineRenderer)
				{
					float widthMultiplier = LineRendererPrefab.widthMultiplier;

					for (int i = 0; i < numberOfLineRenderers; i++)
					{
						LineRenderer lineRenderer = lineRenderers[i];
						lineRenderer.widthMultiplier = widthMultiplier;
					}
				}
			}

			// Get all particles.
			_particleSystem.GetParticles(_particles);
			int numerOfParticles = _particleSystem.particleCount;                           // Active particle count.

			float maxDistanceSqr = MaxDistance * MaxDistance;                               // Set distance (squared).

			// Support system space simulation.
			ParticleSystemSimulationSpace simulationSpace = _particleSystemMainModule.simulationSpace;
			switch (simulationSpace)
			{
				case ParticleSystemSimulationSpace.Local:
					_myTransform = transform;
					// Changing the prefab affects only lines instantiated after this point;
					// existing lines are switched per line further down.
					LineRendererPrefab.useWorldSpace = false;                               // LOCAL.
					break;
				case ParticleSystemSimulationSpace.Custom:
					_myTransform = _particleSystemMainModule.customSimulationSpace;
					LineRendererPrefab.useWorldSpace = false;
					break;
				case ParticleSystemSimulationSpace.World:
					_myTransform = transform;
					LineRendererPrefab.useWorldSpace = true;                                // WORLD.
					break;
				default:
					throw new NotSupportedException(string.Format("Unsupported simulation space '{0}'.", Enum.GetName(typeof(ParticleSystemSimulationSpace), simulationSpace)));
			}

			// Each pair is tested once, because j starts at i + 1. A particle can still end up
			// with more than MaxConnections lines, since lines started by earlier particles do not
			// count toward its own total.
			for (int i = 0; i < numerOfParticles; i++)
			{
				if (numberOfActiveLineRenderers == MaxLineRenderers)                        // Instantiation pool exceeded.
					break;                                                                  // Return before we get (slowly) worse.

				ParticleSystem.Particle particleA = _particles[i];

				Vector3 positionA = particleA.position;

				int numberOfConnections = 0;                                                // Current particle's connection amount.

				for (int j = i + 1; j < numerOfParticles; j++)                              // Check against all other sibling particles.
				{
					ParticleSystem.Particle particleB = _particles[j];

					Vector3 positionB = particleB.position;

					// If we're within range.
					float distanceSqr = (positionB - positionA).sqrMagnitude;               // Only precise when square rooted. Otherwise we compare properly using squared values.

					if (distanceSqr <= maxDistanceSqr)
					{
						LineRenderer lineRenderer;                                          // Obj ref. shorthand.

						// Instantiate.
						if (numberOfActiveLineRenderers == numberOfLineRenderers)                   // If at line renderer limit.
						{
							lineRenderer = Instantiate(LineRendererPrefab, _myTransform, false);// Instantiate and keep track of this instance.

							lineRenderers.Add(lineRenderer);

							numberOfLineRenderers++;
						}

						lineRenderer = lineRenderers[numberOfActiveLineRenderers];
						lineRenderer.enabled = true;

						lineRenderer.useWorldSpace = simulationSpace == ParticleSystemSimulationSpace.World ? true : false;

						// Assign positions.
						lineRenderer.SetPosition(0, positionA);
						lineRenderer.SetPosition(1, positionB);

						// Assign colors.
						if (ColorMode == ParticlePlexusColorMode.ParticleCurrent)
						{
							Color startColor = particleA.GetCurrentColor(_particleSystem);              // Make sure to get any color over lifetime influence.
							Color endColor = particleB.GetCurrentColor(_particleSystem);

							lineRenderer.startColor = startColor;
							lineRenderer.endColor = endColor;
						}
						else if (ColorMode == ParticlePlexusColorMode.ParticleStart)
						{
							lineRenderer.startColor = particleA.startColor;
							lineRenderer.endColor = particleB.startColor;
						}

						// Validate assign line widths.
						if (WidthMode == ParticlePlexusWidthMode.Custom)
						{
							// The write is skipped when the value already matches, so unchanged
							// lines are not touched.
							if (lineRenderer.widthMultiplier != CustomWidth)
								lineRenderer.widthMultiplier = CustomWidth;
						}
						else if (WidthMode == ParticlePlexusWidthMode.ParticleCurrent)
						{
							// Here CustomWidth acts as a multiplier on each particle's current
							// size, not as an absolute width.
							lineRenderer.startWidth = CustomWidth * particleA.GetCurrentSize(_particleSystem);          // Make sure to get any size over lifetime influence.
							lineRenderer.endWidth = CustomWidth * particleB.GetCurrentSize(_particleSystem);
						}

						numberOfActiveLineRenderers++;

						numberOfConnections++;

						if (numberOfConnections == MaxConnections ||                    // Reached max connection for this particle..
							numberOfActiveLineRenderers == MaxLineRenderers)            // If at max amount..
							break;                                                      // Break out of loop.
					}
				}
			}
		}

		// Disable redundant line renderers.
		for (int l = numberOfActiveLineRenderers; l < numberOfLineRenderers; l++)
			lineRenderers[l].enabled = false;
	}
}
