/*
 * A pooled force field that despawns when its generators die. With Any, the first death
 * unsubscribes from all generators and despawns it. With All, it counts deaths until the count
 * reaches the number of list entries. StretchBetweenNodes places and scales the field along the
 * segment between two points and refreshes its particle emission.
 */
using StatSystem;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ForceFieldSetup : PoolSpawnedMonoBehaviour
{
    public enum DeathRequirementType
    {
        All,
        Any
    }

    public DeathRequirementType Type;
    public List<DestroyableStatEntity> Generators;
    int _deathCount;
    ParticleSystem _myParticleSystem;
    ParticleSystemEmissionByShape _emissionControl;

    public bool InitializeOnEnable = true;

    /// <summary>
    /// The particle system is looked up on this object first, then in its children. When
    /// InitializeOnEnable is off, callers must call Initialize themselves.
    /// </summary>
    protected override void OnFirstEnable()
    {
        _myParticleSystem = GetComponent<ParticleSystem>();
        if (_myParticleSystem == null)
            _myParticleSystem = GetComponentInChildren<ParticleSystem>();

        if (InitializeOnEnable)
            Initialize();
    }

    public void StretchBetweenNodes(Vector3 first, Vector3 second)
    {
        if (_emissionControl == null)
            _emissionControl = GetComponent<ParticleSystemEmissionByShape>();

        // The field goes to the midpoint and its x scale is set to the segment length; for
        // example, (0,0) and (4,0) give position (2,0) and x scale 4.
        transform.position = (second + first) / 2;
        transform.rotation = Quaternion.Euler(0, 0, ((Vector2)(second - first)).ToAngleDegrees());
        transform.localScale = new Vector3((second - first).magnitude, 1, 1);

        _emissionControl.RecalculateEmission();
    }

    public void Initialize()
    {
        // Resetting the count lets a reused pooled instance start fresh.
        _deathCount = 0;
        for (int i = 0; i < Generators.Count; i++)
        {
            if (Generators[i] != null)
                Generators[i].OnDied.AddListener(GeneratorDeathListener);
        }
    }

    public void GeneratorDeathListener(DestroyableStatEntity entity)
    {
        if (Type == DeathRequirementType.Any)
        {
            for (int i = 0; i < Generators.Count; i++)
            {
                if (Generators[i] != null)
                    Generators[i].OnDied.RemoveListener(GeneratorDeathListener);
            }
            Die();
        }
        else
        {
            _deathCount++;
            // Removing each generator's listener as it dies keeps a repeated OnDied from counting
            // twice.
            entity.OnDied.RemoveListener(GeneratorDeathListener);
            if (_deathCount >= Generators.Count)
            {
                Die();
            }
        }
    }

    public void Die()
    {
        // Emission is stopped before the object goes back to the pool.
        if (_myParticleSystem != null)
            _myParticleSystem.Stop();
        else
            Debug.LogError("Particle system is null on " + gameObject.name, gameObject);
        Utilities.Pool.Instance.Despawn(transform, true);
    }
}
