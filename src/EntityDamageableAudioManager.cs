/*
 * Plays hurt, shield-damage and death sounds for a DestroyableStatEntity. Cache looks up the
 * entity and subscribes at once. OnReset and OnSetup toggle _didSetup, so health and shield drops
 * between a reset and the next setup stay silent.
 */
using StatSystem;
using UnityEngine;

public class EntityDamageableAudioManager : PoolSpawnedMonoBehaviour, IInterfaceInitializable
{
    private EntityInterface _entityInterface;
    private DestroyableStatEntity _entity;

    [Header("Health Audio Play Data")]
    public AudioClipPlayData AudioData_O_Hurt;

    [Header("Optional, Explosion will be on despawn effect")]
    public AudioClipPlayData AudioData_O_Dead;

    [Header("Shield Audio Play Data")]
    public AudioClipPlayData AudioData_O_Shield_Damage;

    /// <summary>
    /// Gates only the hurt and shield sounds; the death sound plays regardless.
    /// </summary>
    private bool _didSetup;

    [Header("Threshold difference")]
    public float HurtHealthDifferenceThreshold = 2f;
    public float HurtShieldDifferenceThreshold = 2f;

    private void OnDiedListener(DestroyableStatEntity entity)
    {
        AudioData_O_Dead.PlayClip(_entityInterface.ObjectTransform.position);
    }

    private void OnHealthChangedListener(DestroyableStatEntity entity, float oldValue, float newValue)
    {
        // The drop must exceed the threshold strictly: with a threshold of 2, health going from 10
        // to 8 is silent, while 10 to 7.9 plays.
        if(_didSetup && newValue < oldValue && oldValue - newValue > HurtHealthDifferenceThreshold)
        {
            AudioData_O_Hurt.PlayClip(_entityInterface.ObjectTransform.position);
        }
    }

    private void OnShieldChangedListener(DestroyableStatEntity entity, float oldValue, float newValue)
    {
        if (_didSetup && newValue < oldValue && oldValue - newValue > HurtShieldDifferenceThreshold)
        {
            AudioData_O_Shield_Damage.PlayClip(_entityInterface.ObjectTransform.position);
        }
    }

    private void SetupAudio()
    {
        // Listeners are added only for what exists at Cache time: death when AudioData_O_Dead is
        // assigned, and shield when the entity has one then.
        if(AudioData_O_Dead)
        { 
            _entity.OnDied.AddListener(OnDiedListener);
        }

        _entity.OnHealthChanged.AddListener(OnHealthChangedListener);

        if (_entity.HasShield)
        {
            _entity.OnShieldChanged.AddListener(OnShieldChangedListener);
        }
    }

    #region IInterfaceInitializable

    public void Cache(TargetInterface ownerInterface)
    {
        _entityInterface = ownerInterface.AsEntityInterface;
        // Read here so SetupAudio can subscribe within this same call.
        _entity = _entityInterface.DestroyableStatEntity;

        SetupAudio();
    }

    public void OnReset()
    {
        _didSetup = false;
    }

    /// <summary>
    /// Setup, then start
    /// </summary>
    public void OnSetup()
    {
        _didSetup = true;
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    #endregion
}
