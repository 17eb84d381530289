/*
 * Activation conditions that gate when a passive ability applies, each given the owner entity and
 * three callbacks in Setup. Some answer IsValid when the ability checks whether it may apply:
 * chance, cooldown, counter and stat thresholds. Others subscribe to game events in Setup and call
 * the activate or deactivate callback when those events fire: boosting, kills, stat changes and
 * lethal damage. ActivateApply runs once per successful apply so stateful conditions can record
 * it, and Unsetup mirrors Setup's subscriptions using the same entity.
 */
using UnityEngine;
using System.Collections.Generic;
using StatSystem;

public abstract class AbstractEntityActivationCondition : MonoBehaviour
{
    protected DestroyableStatEntity _entity;

	/// <summary>
	/// These callbacks hold values only between Setup and Unsetup, which clears them.
	/// </summary>
	protected System.Action _activateCallback;
	protected System.Action _deactivateCallback;
	protected System.Action _removeCallback;

    public abstract bool IsValid();

	public abstract void ResetConditions();

    public abstract void ActivateApply();

    #region Public methods

	public virtual void Setup(DestroyableStatEntity entity, 
		System.Action activateCallback = null, 
		System.Action deactivateCallback = null, 
		System.Action removeCallback = null)
	{
		_entity = entity;
	
		_activateCallback = activateCallback;
		_deactivateCallback = deactivateCallback;
		_removeCallback = removeCallback;
	}
	
	/// <summary>
	/// Clears the stored entity, so subclasses that call this first must use the parameter to undo
	/// their own subscriptions.
	/// </summary>
	public virtual void Unsetup(DestroyableStatEntity entity)
    {
		_entity = null;

		_activateCallback = null;
		_deactivateCallback = null;
		_removeCallback = null;
	}
    #endregion
}

public class BoostEntityActivationCondition : AbstractEntityActivationCondition
{
    /// <summary>
    /// IsActive records that a WhileBoosting activation still awaits its deactivate. Stopping
    /// boosting and the player going down therefore cannot both deactivate the same activation.
    /// </summary>
    public BoostType BoostType;

    [Header("Runtime")]
    public bool IsActive;

    #region Public

    public override bool IsValid()
    {
        return true;
    }

	public override void ResetConditions()
	{}

    public override void ActivateApply()
	{}

    public override void Setup(DestroyableStatEntity entity, 
		System.Action activateCallback = null, 
		System.Action deactivateCallback = null, 
		System.Action removeCallback = null)
	{
		base.Setup(entity, activateCallback, deactivateCallback, removeCallback);

		// The cast expects the owner to be a PlayerEntity under a PlayerInterface; any other
		// entity type throws here.
		PlayerInterface pi = ((PlayerEntity)entity).GetComponentInParent<PlayerInterface>();

        // OnBoost mode only activates on each boost. WhileBoosting also deactivates when boosting
        // stops or the player goes down.
        if (BoostType == BoostType.OnBoost)
        {
		    pi.EntityMovement.OnEntityBoost.AddListener(OnBoostListener);
        }
        else if (BoostType == BoostType.WhileBoosting)
        {
		    pi.EntityMovement.OnBoostingChanged.AddListener(OnBoostingChangedListener);
            pi.OnPlayerDown.AddListener(OnPlayerDownListener);
        }
	}
    
	public override void Unsetup(DestroyableStatEntity entity)
    {
		base.Unsetup(entity);

		PlayerInterface pi = ((PlayerEntity)entity).GetComponentInParent<PlayerInterface>();

        if (BoostType == BoostType.OnBoost)
        {
		    pi.EntityMovement.OnEntityBoost.RemoveListener(OnBoostListener);
        }
        else if (BoostType == BoostType.WhileBoosting)
        {
		    pi.EntityMovement.OnBoostingChanged.RemoveListener(OnBoostingChangedListener);
            pi.OnPlayerDown.RemoveListener(OnPlayerDownListener);
        }
    }
    
	private void OnBoostListener()
	{
		_activateCallback();
	}

    private void OnPlayerDownListener(PlayerInterface pi)
    {
        if (IsActive)
        {
            IsActive = false;
            _deactivateCallback();
        }
    }

	private void OnBoostingChangedListener(bool isBoosting)
	{
		if (isBoosting)
		{
            // IsActive is set even if the ability's CanApply rejects this activation, so the next
            // stop still calls the deactivate callback.
            IsActive = true;
			_activateCallback();
		}
		else
		{
            if (IsActive)
            {
                IsActive = false;
			    _deactivateCallback();
            }
		}
	}

	#region Private methods

	#endregion
	#endregion
}

/// <summary>
/// Passes randomly with probability Chance. With IsGuaranteed it also forces a pass on every
/// GuaranteedInCount-th check, e.g. a count of 3 forces the third, sixth and so on, whatever the
/// roll.
/// </summary>
public class ChanceActivationCondition : AbstractEntityActivationCondition
{
    public bool IsGuaranteed = false;
    public bool SetupGuaranteedFromRuntime = false;

    [Header("Chance")]
    public float Chance = 1;
    public int GuaranteedInCount = 1;
    
    [Header("Runtime")]
    public int CurrentCount = 0;

    #region Public

    /// <summary>
    /// Counting happens inside IsValid, so a check advances the guarantee counter even when a
    /// condition listed after this one then fails.
    /// </summary>
    public override bool IsValid()
    {
        if (IsGuaranteed)
        {
            CurrentCount++;

            if (CurrentCount >= GuaranteedInCount)
            {
                CurrentCount = 0;
                return true;
            }
        }

        // Why < and not <=? Increasing chance could increase chances over than 1, 
        // but shouldn't be a problem, as explained in this question:
        // http://stackoverflow.com/questions/8462533/does-unitys-random-range-float-min-float-max-return-the-max-value
        return Random.value < Chance;
    }
	
	public override void ResetConditions()
	{
		if (IsGuaranteed)
			CurrentCount = 0;
	}

    public override void ActivateApply()
	{}

    public override void Setup(DestroyableStatEntity entity, 
		System.Action activateCallback = null, 
		System.Action deactivateCallback = null, 
		System.Action removeCallback = null)
	{
		base.Setup(entity, activateCallback, deactivateCallback, removeCallback);

        // Chance at or below zero is reset to 1 before the guaranteed count is derived, which
        // keeps the division below finite and positive.
        if (Chance <= 0)
        {
            Debug.LogError("Chance is 0! Restoring to 1", gameObject);
            Chance = 1;
        }

        if (IsGuaranteed && SetupGuaranteedFromRuntime)
        {
            // Derives the guarantee from the odds, e.g. Chance 0.25 gives 1 / 0.25 = 4, so every
            // fourth check passes; Chance 0.4 gives 2.5, which RoundToInt rounds to the even value
            // 2.
            GuaranteedInCount = Mathf.RoundToInt(1f / Chance);
        }
    }

	#region Private methods

	#endregion
	#endregion
}

/// <summary>
/// Passes only when the remaining time is zero or less. Each apply restarts it at
/// CooldownTimeTotal, and Update counts down with scaled frame time, clamped at zero and skipped
/// while timeScale is 0; e.g. a total of 1 at 60 frames per second clears after about 60 frames.
/// </summary>
public class CooldownActivationCondition : AbstractEntityActivationCondition
{
    public float CooldownTimeCurrent = 0;
    public float CooldownTimeTotal = 1;

    #region Public

    public override bool IsValid()
    {
        return CooldownTimeCurrent <= 0;
    }

	public override void ResetConditions()
	{
		CooldownTimeCurrent = 0;
	}

    public override void ActivateApply()
	{
		CooldownTimeCurrent = CooldownTimeTotal;
	}

    public void Update()
    {
        if (Time.timeScale > 0 && CooldownTimeCurrent > 0)
        {
            CooldownTimeCurrent = Mathf.Max(0, CooldownTimeCurrent-Time.deltaTime);
        }
    }

	#region Private methods

	#endregion
	#endregion
}

/// <summary>
/// Allows CounterTotal applies before IsValid fails, e.g. with a total of 3 the third apply brings
/// the count to 3. Later checks then fail until ResetConditions. With ShouldRemoveOnReachTotal that
/// third apply also flags the ability for removal once the apply finishes.
/// </summary>
public class CounterActivationCondition : AbstractEntityActivationCondition
{
	public int CounterTotal = 1;
	public int CounterCurrent = 0;
	public bool ShouldRemoveOnReachTotal;
    
    #region Public

    public override bool IsValid()
    {
        return CounterCurrent < CounterTotal;
    }

	public override void ResetConditions()
	{
		CounterCurrent = 0;
	}

    public override void ActivateApply()
	{
		CounterCurrent++;

		if (ShouldRemoveOnReachTotal && CounterCurrent >= CounterTotal)
		{
			_removeCallback();
		}
    }
    
	#region Private methods

    #endregion
	#endregion
}

/// <summary>
/// Activates on each kill credited to the owner's interface. For Enemy the killed owner must be an
/// EnemyInterface whose IsSpawned is false; for NonEnemy it must be a PassiveEntityInterface.
/// </summary>
public class EntityKillActivationCondition : AbstractEntityActivationCondition
{
	[Header("Entity Kill Activation Condition")]
    public EntityType TypeToCheck;

	[Header("Runtime")]
	public bool IsSetup;

	private TargetInterface _myInterface;
	
	private bool _isQuitting;

	#region Public

    public override bool IsValid()
    {
        return true;
    }

    public override void ResetConditions()
    {}

    public override void ActivateApply()
    {}

	private void OnAnyEntityKilledListener(IDamageCarrier carrier, IDamageReceiver receiver)
	{
		if (carrier.Owner == _myInterface)
		{
			if (TypeToCheck == EntityType.Enemy)
			{
				if ((receiver.Owner is EnemyInterface) && !receiver.Owner.IsSpawned)
				{
					_activateCallback();
				}
			}

			else if (TypeToCheck == EntityType.NonEnemy)
			{
				if (receiver.Owner is PassiveEntityInterface)
				{
					_activateCallback();
				}
			}
		}
	}
    
	public override void Setup(DestroyableStatEntity entity, 
		System.Action activateCallback = null, 
		System.Action deactivateCallback = null, 
		System.Action removeCallback = null)
	{
		// The listener goes on a static event that is not tied to this object, so IsSetup lets
		// OnDestroy remove it if the component is destroyed while still set up.
		IsSetup = true;

		base.Setup(entity, activateCallback, deactivateCallback, removeCallback);
		
		_myInterface = entity.GetComponentInParent<TargetInterface>();
		
		EntityDamageReceiver.OnAnyEntityKilled.AddListener(OnAnyEntityKilledListener);
	}
	
	public override void Unsetup(DestroyableStatEntity entity)
	{
		IsSetup = false;

		base.Unsetup(entity);
		
		EntityDamageReceiver.OnAnyEntityKilled.RemoveListener(OnAnyEntityKilledListener);
	}
	
	private void OnApplicationQuit()
	{
		_isQuitting = true;
	}
	
	/// <summary>
	/// _isQuitting, set in OnApplicationQuit before shutdown destroys objects, makes teardown skip
	/// the unsubscribe.
	/// </summary>
	private void OnDestroy()
	{
        if (IsSetup && !_isQuitting)
        {
		    Unsetup(_entity);
        }
	}
	
	#region TypeEnums
	public enum EntityType
	{
		Enemy,
		NonEnemy
	}
	#endregion

	#region Private methods

	#endregion
	#endregion
}

/// <summary>
/// Valid only when every stat condition holds for the owner's current stats. Setup subscribes to
/// changes of each listed stat type. Each change re-evaluates all conditions and calls activate
/// when they hold and deactivate when not, so a callback fires on every change, not only when the
/// result flips.
/// </summary>
public class StatEntityActivationCondition : AbstractEntityActivationCondition
{
    [Header("StatEntityActivationCondition")]
    public List<StatCondition> StatConditions = new List<StatCondition>();

	#region Public
    public override bool IsValid()
    {
        bool conditionStatus = true;

        for (int i = 0; i < StatConditions.Count; i++)
        {
            conditionStatus = StatConditions[i].IsValid(_entity.GetStatOfType(StatConditions[i].StatType));

            if (!conditionStatus)
                return false;
        }
        

        return true;
    }

    public override void ResetConditions()
    {}

    public override void ActivateApply()
	{}

    public override void Setup(DestroyableStatEntity entity, 
		System.Action activateCallback = null, 
		System.Action deactivateCallback = null, 
		System.Action removeCallback = null)
	{
		base.Setup(entity, activateCallback, deactivateCallback, removeCallback);

        for (int i = 0; i < StatConditions.Count; i++)
        {
            entity.SubscribeOnSpecificStatChange(StatConditions[i].StatType, OnSpecificStatChangedListener);
        }
	}
    
    private void OnSpecificStatChangedListener(NonConsumableStat s, float oldValue, float newValue)
    {
        if (IsValid())
        {
            _activateCallback();
        }
        else
        {
            _deactivateCallback();
        }
    }

	public override void Unsetup(DestroyableStatEntity entity)
    {
		base.Unsetup(entity);
   
        for (int i = 0; i < StatConditions.Count; i++)
        {
            entity.UnsubscribeOnSpecificStatChange(StatConditions[i].StatType, OnSpecificStatChangedListener);
        }
    }
	#region Private methods

	#endregion
	#endregion
}

/// <summary>
/// Compares one stat against a threshold. The source is the current value, which requires a
/// ConsumableStat, or the final value. The target is Amount itself or Amount times the final value,
/// e.g. Amount 0.3 with a final value of 100 and the default Less compares the source against 30.
/// </summary>
[System.Serializable]
public class StatCondition
{
    public StatType StatType;

    public StatConditionSourceValueType SourceValueType;

    public float Amount;
    public ConditionCompareType CompareType = ConditionCompareType.Less;

    public StatConditionTargetValueType TargetValueType = StatConditionTargetValueType.PercentageOfFinalValue;

    public bool IsValid(NonConsumableStat stat)
    {
        float sourceValue = 0;
        
        if (SourceValueType == StatConditionSourceValueType.CurrentValue)
        {
            ConsumableStat cs = stat as ConsumableStat;

            sourceValue = cs.CurrentValue;
        }
        else
        {
            sourceValue = stat.FinalValue;
        }

        float targetValue = 0;

        if (TargetValueType == StatConditionTargetValueType.AbsoluteAmount)
        {
            targetValue = Amount;
        }
        else
        {
            targetValue = Amount * stat.FinalValue;
        }

        return CompareUtilities.Compare(sourceValue, CompareType, targetValue);
    }
}

/// <summary>
/// Activates when a pending health change would bring health to zero or below, e.g. a change of -50
/// against 50 current health; IsValid returns true, so it only triggers and never blocks.
/// </summary>
public class StatEntityWouldDieActivationCondition : AbstractEntityActivationCondition
{
    #region Public

    public override bool IsValid()
    {
        return true;
    }

    public override void ResetConditions()
    {}

    public override void ActivateApply()
	{}

    public override void Setup(DestroyableStatEntity entity, 
		System.Action activateCallback = null, 
		System.Action deactivateCallback = null, 
		System.Action removeCallback = null)
	{
		base.Setup(entity, activateCallback, deactivateCallback, removeCallback);
        
        entity.OnHealthWouldChange.AddListener(OnHealthWouldChangeListener);
	}

    private void OnHealthWouldChangeListener(DestroyableStatEntity entity, ConsumableStat health, float change)
    {
        // Damage arrives as a negative change, so negating it gives the amount lost, which is
        // compared with the health that remains.
        if (-change >= health.CurrentValue)
        {
            _activateCallback();
        }
    }
    
	public override void Unsetup(DestroyableStatEntity entity)
    {
		base.Unsetup(entity);
        
        entity.OnHealthWouldChange.RemoveListener(OnHealthWouldChangeListener);
    }

	#region Private methods

	#endregion
	#endregion
}
