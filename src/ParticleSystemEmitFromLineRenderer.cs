/*
 * Emits particles by hand at random points along a polyline passed in through SetPoints, instead
 * of using the particle system's own emission and shape. Calculate stores each segment length and
 * the total length, and GetPosition picks a point with a probability proportional to segment
 * length. Each Update turns the emission module's rate over time into a whole number of particles
 * for this frame, scaled by an optional lifetime curve, and carries the fractional part over to
 * the next frame.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemEmitFromLineRenderer : LineRendererPointReceiverAbstract
{
	[Header("Particle System")]
	public ParticleSystem ParticleSystem;

	private ParticleSystem.EmissionModule _emissionModule;
	/// <summary>
	/// Fraction of a particle left over from earlier frames.
	/// </summary>
	private	float _emissionRemainder;

	[Header("Activation")]
	public bool UseActivationFromRAPS;
	public RendererActivatorParticleSystem RAPS;

	private ParticleSystem.EmitParams _emitParams = new ParticleSystem.EmitParams();
	public float RandomRadius = 1f;

	[Header("Lifetime Emission")]
	public LineRendererLifetimeReceiver LifetimeReceiver;
	public AnimationCurve LifetimeEmissionCurve;
	public float LifetimeEmissionScale = 1f;

	private Vector3[] _positions = new Vector3[0];
	private float[] _distances = new float[0];

	private Transform _myTransform;

	private float TotalLength;

	private bool _didInitialize;

	public override void SetPoints(Vector3[] points)
	{
		// The array is stored by reference. Segment data is rebuilt only when there are at least
		// two points, so a shorter array leaves the old distances in place, and GetPosition
		// detects this through the length mismatch.
		_positions = points;

		if(_positions.Length > 1)
		{
			Calculate();
		}
	}

	public void Calculate()
	{
		int c = _positions.Length;
		// There is one distance per segment, so n points need n - 1 entries.
		if(_distances.Length != c - 1)
		{
			System.Array.Resize(ref _distances, c - 1);
		}

		TotalLength = 0f;

		for (int i = 0; i < _positions.Length - 1; i++)
		{
			_distances[i] = (_positions[i] - _positions[i + 1]).magnitude;
			TotalLength += _distances[i];
		}
	}

	public Vector3 GetPosition()
	{
		// Without valid segment data, particles spawn at this object's position.
		if (_distances.Length == 0 || _positions.Length < 2 || _distances.Length != _positions.Length - 1)
		{
			/* Can't Calculate() yet */
			return _myTransform.position;
		}
		else
		{
			if (_positions.Length == 2)
			{
				return Vector3.Lerp(_positions[0], _positions[1], UnityEngine.Random.value);
			}
			else
			{
				// Example: segment lengths 2, 3 and 5 (total 10) with f = 4.5 leave 2.5 after the
				// first segment and -0.5 after the second, so segment 1 is chosen.
				float f = UnityEngine.Random.Range(0f, TotalLength);
				
				int index = -1;
				for(int i = 0; i < _distances.Length; i++)
				{
					f -= _distances[i];
					if (f <= 0f)
					{
						index = i;
						break;
					}
				}

				/* It might also happen because of rounding errors and floating point inaccurracies that we've not exited the for loop correctly. */
				if (index < 0)
				{
					// Falling back to segment 0 keeps index + 1 within the array.
					index = 0;
				}

				return Vector3.Lerp(_positions[index], _positions[index + 1], UnityEngine.Random.value);
			}
		}
	}

	private void Start()
	{
		if(!_didInitialize)
		{
			InitializeModules();
		}
	}

	private void InitializeModules()
	{
		_myTransform = transform;

		if(ParticleSystem != null)
		{
			_didInitialize = true;

			_emissionModule = ParticleSystem.emission;
			// Built-in emission and shape are turned off so that only the Emit calls in Update
			// create particles; the rate is still read from the emission module.
			_emissionModule.enabled = false;

			ParticleSystem.ShapeModule shapeModule = ParticleSystem.shape;
			shapeModule.enabled = false;

			if (_positions.Length > 1)
			{
				Calculate();
			}
		}
		else
		{
			Debug.LogError("Particle System is null!", this.gameObject);
		}
	}

	private void OnEnable()
	{
		// Clearing the carry-over on enable keeps a fraction left from an earlier activation from
		// adding a particle.
		_emissionRemainder = 0f;
	}

	private void Update()
	{
		// Initialization is retried every frame while no ParticleSystem is assigned, and each
		// retry logs an error.
		if(_didInitialize == false)
		{
			InitializeModules();
		}

		if (UseActivationFromRAPS && RAPS != null)
		{
			if(RAPS.IsDeactivated)
			{
				/* Use no emission when the pooled particle system has prepared deactivation. */
				return;
			}
		}
		
		
		if (ParticleSystem != null)
		{
			float t = ParticleSystem.time;
			
			// Example: a rate of 30 per second, a lifetime factor of 1, a deltaTime of 0.05 and a
			// remainder of 0.4 give 1.9, so one particle is emitted now and 0.9 is carried over.
			// Without a LifetimeReceiver the factor is 1 and the curve is not read.
			float emit = (_emissionRemainder + (LifetimeReceiver != null ? LifetimeEmissionScale * LifetimeEmissionCurve.Evaluate(LifetimeReceiver.LastTime) : 1f) * _emissionModule.rateOverTime.Evaluate(t) * Time.deltaTime);
			

			int emitNow = Mathf.FloorToInt(emit);
			_emissionRemainder = emit - emitNow;

			for (int i = 0; i < emitNow; i++)
			{
				// Each particle is placed at a sampled line point and moved randomly within a
				// sphere of RandomRadius.
				_emitParams.position = GetPosition() + UnityEngine.Random.insideUnitSphere * RandomRadius;
				ParticleSystem.Emit(_emitParams, 1);
			}
		}
	}
}
