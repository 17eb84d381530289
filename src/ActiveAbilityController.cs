/*
 * Holds one entity's current active ability and gates its use on a cooldown kept in the entity's
 * ActiveAbilityCooldownTime consumable stat. Cache must run before the stat is touched, because
 * the stat is looked up lazily through the cached entity interface and subscribed to on first
 * access. SetActiveAbility parents and initializes a new ability, sets the stat's base value to
 * that ability's cooldown and makes it ready at once. Apply fires the ability only when the stat's
 * current value has reached zero, and then refills it. Stat changes drive the progress event and,
 * on reaching zero, the ready events and effects.
 */
using Utilities;
using StatSystem;
using UnityEngine;

public class ActiveAbilityController : MonoBehaviour, IInterfaceInitializable
{
    private Transform _myTransform;
    public Transform MyTransform
    {
        get
        {
            if (_myTransform==null)
            {
                _myTransform = transform;
            }

            return _myTransform;
        }
    }
    
    [Header("Edit-Time")]
    public Transform SharedActiveAbilityReadyEffectPrefab;
    public Transform SharedActiveAbilityApplyEffectPrefab;
    
    [Header("Run-Time")]
    public AbstractActiveAbility CurrentActiveAbility;

    private EntityInterface _myEntityInterface;

    public SafeEvent<AbstractActiveAbility, AbstractActiveAbility> OnActiveAbilityChanged =
        new SafeEvent<AbstractActiveAbility, AbstractActiveAbility>();

    public SafeEvent<AbstractActiveAbility> OnActiveAbilityApplied =
        new SafeEvent<AbstractActiveAbility>();
    public SafeEvent<AbstractActiveAbility> OnActiveAbilitFailedToApply =
        new SafeEvent<AbstractActiveAbility>();

    public SafeEvent<AbstractActiveAbility> OnActiveAbilityCooldownExpired =
        new SafeEvent<AbstractActiveAbility>();

    public SafeEvent<float> OnCooldownAmountChanged = new SafeEvent<float>();
    
    
    private StatSystem.ConsumableStat m_aaStat;
    /// <summary>
    /// First access resolves the stat from the entity and subscribes OnCooldownStatChange; later
    /// accesses reuse it until OnReset clears it.
    /// </summary>
    private StatSystem.ConsumableStat _activeAbilityStat
    {
        get
        {
            if (m_aaStat==null)
            {
                m_aaStat =
                    (StatSystem.ConsumableStat) _myEntityInterface.DestroyableStatEntity.GetStatOfType(
                        StatType.ActiveAbilityCooldownTime);
                m_aaStat.OnCurrentValueChanged.AddListener(OnCooldownStatChange);
            }

            return m_aaStat;
        }
    }
    /// <summary>
    /// Fraction of the cooldown elapsed: with FinalValue 10 and CurrentValue 4 it is 0.6, and a
    /// current value of zero gives 1, which means ready.
    /// </summary>
    public float ActiveAbilityProgress => 1f - (_activeAbilityStat.CurrentValue / _activeAbilityStat.FinalValue);

    public void Cache(TargetInterface targetInterface)
    {
        // A target interface that is not an EntityInterface leaves the field null.
        _myEntityInterface = targetInterface as EntityInterface;
    }

    public void OnSetup()
    {
    }

    public void OnStart()
    {
    }


    private bool _isApplicationQuitting = false;
    public void OnStop()
    {
        if (!_isApplicationQuitting)
        {
        }
    }

    private void OnApplicationQuit()
    {
        _isApplicationQuitting = true;
    }

    public void OnReset()
    {
        // Unsubscribes. Later access resolves the stat again and resubscribes.
        _activeAbilityStat.OnCurrentValueChanged.RemoveListener(OnCooldownStatChange);
        m_aaStat = null;
    }


    private void OnCooldownStatChange(ConsumableStat stat, float oldv, float newv)
    {
        OnCooldownAmountChanged.Invoke(ActiveAbilityProgress);
        // Only the step from a positive value to zero or below counts as expiry, so further
        // changes while already at zero fire nothing.
        if (oldv>0f && newv<=0f)
        {
            //has active ability
            CurrentActiveAbility.CooldownReset();
            OnActiveAbilityCooldownExpired.Invoke(CurrentActiveAbility);
            // _myTransform is filled only through MyTransform, which SetActiveAbility reads; both
            // effect spawns here and in Apply depend on that.
            if (CurrentActiveAbility && CurrentActiveAbility.ActiveAbilityReadyEffectPrefab)
                Pool.Instance.Spawn(CurrentActiveAbility.ActiveAbilityReadyEffectPrefab,
                    _myTransform.position, Quaternion.identity,_myTransform);
            
            
            // The shared effect takes the current ability's icon texture and sprite on every
            // matching child component.
            if (SharedActiveAbilityReadyEffectPrefab)
            {
                var spawned = Pool.Instance.Spawn(SharedActiveAbilityReadyEffectPrefab,
                    _myTransform.position, Quaternion.identity,_myTransform);

                var particleMats = spawned.GetComponentsInChildren<ParticleSystemMaterialOverride>();
                for (int i = 0; i < particleMats.Length; i++)
                {
                    particleMats[i].SetTexture(CurrentActiveAbility.IconTexture);
                }

                var changeSprites = spawned.GetComponentsInChildren<CustomChangeSpriteImage>();
                for (int i = 0; i < changeSprites.Length; i++)
                {
                    changeSprites[i].SetSprite(CurrentActiveAbility.Icon);
                }
            }
        }
    }

    public void SetActiveAbility(AbstractActiveAbility activeAbility)
    {
        // activeAbility must not be null. The old ability is returned to the pool only after
        // listeners have received both the old and the new one.
        var oldAbility = CurrentActiveAbility;
        CurrentActiveAbility = activeAbility;
        CurrentActiveAbility.transform.SetParent(MyTransform);
        CurrentActiveAbility.transform.localPosition=Vector3.zero;
        _activeAbilityStat.BaseValue = CurrentActiveAbility.CooldownTimeTotal;
        // A current value of zero makes a newly set ability usable immediately.
        _activeAbilityStat.CurrentValue = 0f;
        CurrentActiveAbility.Initialize(_myEntityInterface);
        OnActiveAbilityChanged.Invoke(oldAbility,CurrentActiveAbility);
        if (oldAbility!=null)
            Pool.Instance.Despawn(oldAbility.transform,true);
    }

    public void Apply()
    {
        if (CurrentActiveAbility==null)
        {
            Debug.LogWarning("Active Ability attempted to apply but is null.",gameObject);
            return;
        }
        
        // Progress of at least 1 means the cooldown value is zero or less.
        if (ActiveAbilityProgress >= 1f)
        {
            CurrentActiveAbility.Apply();
            OnActiveAbilityApplied.Invoke(CurrentActiveAbility);
            // Refilling to FinalValue restarts the cooldown at progress 0, and the stat's change
            // callback then reports that progress.
            _activeAbilityStat.CurrentValue = _activeAbilityStat.FinalValue;
            
            if (CurrentActiveAbility && CurrentActiveAbility.ActiveAbilityApplyEffectPrefab)
                Pool.Instance.Spawn(CurrentActiveAbility.ActiveAbilityApplyEffectPrefab,
                    _myTransform.position, Quaternion.identity,_myTransform);

            if (SharedActiveAbilityApplyEffectPrefab)
            {
                var spawned = Pool.Instance.Spawn(SharedActiveAbilityApplyEffectPrefab,
                    _myTransform.position, Quaternion.identity,_myTransform);
                
                var particleMats = spawned.GetComponentsInChildren<ParticleSystemMaterialOverride>();
                for (int i = 0; i < particleMats.Length; i++)
                {
                    particleMats[i].SetTexture(CurrentActiveAbility.IconTexture);
                }
                
                var changeSprites = spawned.GetComponentsInChildren<CustomChangeSpriteImage>();
                for (int i = 0; i < changeSprites.Length; i++)
                {
                    changeSprites[i].SetSprite(CurrentActiveAbility.Icon);
                }
            }
        }
        else
        {
            // Listeners are told about a use attempted during cooldown.
            OnActiveAbilitFailedToApply.Invoke(CurrentActiveAbility);
        }
    }
}
