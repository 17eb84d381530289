/*
 * Plays a particle effect when the nearest DestroyableStatEntity on this object or its parents
 * loses health, and optionally shield. It fires at most once per HealthReducedEffectSpawnTimeout
 * seconds of scaled game time. Cache finds the entity, OnSetup subscribes and OnReset
 * unsubscribes. Both read UseHealthReducedOnShieldReducedAsWell, so the shield listener is removed
 * only if the flag has not changed in between.
 */
using UnityEngine;

public class PlayerHealthDisplayManager : MonoBehaviour, IInterfaceInitializable
{
    public float HealthReducedEffectSpawnTimeout = 1f;
    public bool UseHealthReducedOnShieldReducedAsWell = true;
    public ParticleSystem HealthReducedEffect;
    [Header("Debug Only")]
    public float LastHealthReducedEffectSpawnTime;

    private StatSystem.DestroyableStatEntity _destroyableStatEntity;

    private void ResetTimeout()
    {
        LastHealthReducedEffectSpawnTime = Time.time;
    }

    private void CheckTime()
    {
        float time = Time.time;
        // With timeout 1 and a last spawn at 3.0, a drop at 3.5 is ignored, while a drop at 4.0
        // plays and moves the marker to 4.0. The field starts at 0, so any drop at time 1 or later
        // plays the first effect.
        if (LastHealthReducedEffectSpawnTime + HealthReducedEffectSpawnTimeout <= time)
        {
            LastHealthReducedEffectSpawnTime = time;

            HealthReducedEffect.Play();
        }
    }

    private void OnHealthChangedListener(StatSystem.DestroyableStatEntity entity, float oldValue, float newValue)
    {
        // Only decreases count as damage; healing never plays the effect.
        if (newValue < oldValue)
        {
            CheckTime();
        }
    }

    private void OnShieldChangedListener(StatSystem.DestroyableStatEntity entity, float oldValue, float newValue)
    {
        if (newValue < oldValue)
        {
            CheckTime();
        }
    }

    public void Cache(TargetInterface ownerInterface)
    {
        _destroyableStatEntity = GetComponentInParent<StatSystem.DestroyableStatEntity>();
    }

    public void OnSetup()
    {
        _destroyableStatEntity.OnHealthChanged.AddListener(OnHealthChangedListener);
        if (UseHealthReducedOnShieldReducedAsWell)
        {
            _destroyableStatEntity.OnShieldChanged.AddListener(OnShieldChangedListener);
        }
    }

    public void OnReset()
    {
        _destroyableStatEntity.OnHealthChanged.RemoveListener(OnHealthChangedListener);
        if (UseHealthReducedOnShieldReducedAsWell)
        {
            _destroyableStatEntity.OnShieldChanged.RemoveListener(OnShieldChangedListener);
        }
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }
}
