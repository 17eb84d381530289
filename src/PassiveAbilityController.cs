/*
 * Player-side registry of equipped passive abilities, kept both in a list for ordered iteration
 * and in an ID-keyed dictionary for lookups. AddAbility parents the instance, subscribes to its
 * OnApply for the shared apply effect and sets it up on the player entity. RemoveAbility reverses
 * these steps and destroys the object. Cache has to run before any add, since it supplies the
 * PlayerInterface and transform that setup and the effect use.
 */
using UnityEngine;
using System.Collections.Generic;

public class PassiveAbilityController : MonoBehaviour, IInterfaceInitializable
{
    public Transform PassiveAbilityParentTransform;
    public Transform SharedPassiveAbilityApplyEffectPrefab;

    /// <summary>
    /// Counts only abilities with IsInCountForMaximum, so it can be lower than the list length.
    /// </summary>
    public int CurrentPassiveAbilityCount = 0;

	[HideInInspector]
    public PlayerInterface PlayerInterface;

    private Transform _myTransform;

    // The PassiveAbilitiesList will store the 
    // List of all passive abilties.
    public List<AbstractPassiveAbility> PassiveAbilitiesList = new List<AbstractPassiveAbility>();

    // The PassiveAbilitiesDictionary will be a hashmap
    // that associates the ability's ID with the 
    // PassiveAbility object.
    public Dictionary<string, AbstractPassiveAbility> PassiveAbilitiesDictionary = 
        new Dictionary<string, AbstractPassiveAbility>();

    public SafeEvent<AbstractPassiveAbility> OnAbilityAdded = new SafeEvent<AbstractPassiveAbility>();
    public SafeEvent<AbstractPassiveAbility> OnAbilityRemoved = new SafeEvent<AbstractPassiveAbility>();

    #region InterfaceInitializable
    public void Cache(TargetInterface ownerInterface)
    {
        _myTransform = transform;

        PlayerInterface = ownerInterface as PlayerInterface;
    }
    public void OnSetup() {}
    public void OnStart() {}
    public void OnStop() {}
    public void OnReset() {}
    #endregion
    
    /// <summary>
    /// Matches by ID only, so a different instance with the same ID counts as present.
    /// </summary>
    public bool HasAbility(string abilityID)
    {
        return PassiveAbilitiesDictionary.ContainsKey(abilityID);
    }
	
	/// <summary>
	/// The duplicate case is checked first, so an equipped ability reports No_AlreadyEquipped even
	/// when slots are full; an unequipped ability outside the count is allowed regardless of the
	/// maximum.
	/// </summary>
	public CanAddPassiveAbilityResultType CanAddAbility(AbstractPassiveAbility ability)
	{
		if (!HasAbility(ability.ID))
        {
			if (ability.IsInCountForMaximum)
			{
				if (CurrentPassiveAbilityCount >= Belvaren.Data.GameplaySettings.GameplaySettings.Instance.MaxPassiveAbilityCount)
				{
					return CanAddPassiveAbilityResultType.No_Maximum;
				}
			}
			
			return CanAddPassiveAbilityResultType.Yes;
        }
		
		return CanAddPassiveAbilityResultType.No_AlreadyEquipped;
	}

    /// <summary>
    /// Creates a fresh instance from the data manager's prefab and adds that.
    /// </summary>
    public void AddAbility(string abilityID)
    {
        AbstractPassiveAbility ability = PassiveAbilityDataManager.Instance.GetInstanceByID(abilityID);

        AddAbility(ability);
    }

    public void AddAbility(AbstractPassiveAbility ability)
    {
        // Check if the PassiveAbilitiesDictionary already has the ID.
        // If so, show a warning.
        if (PassiveAbilitiesDictionary.ContainsKey(ability.ID))
        {
            // The passed instance is destroyed here, so the caller cannot keep using it after a
            // duplicate add.
            Debug.LogWarning("Ability already present, will not be added, but destroyed");

            Destroy(ability.gameObject);

            return;
        }

        // Add the elements to the PassiveAbilitiesDictionary
        // and the PassiveAbilitiesList
        PassiveAbilitiesList.Add(ability);
        PassiveAbilitiesDictionary.Add(ability.ID, ability);

		// Increment the Count if it is in the Count for Maximum
		if (ability.IsInCountForMaximum)
			CurrentPassiveAbilityCount++;

        ability.transform.SetParent(PassiveAbilityParentTransform);
        ability.transform.localPosition = Vector3.zero;

        // Listeners hear about the ability before its Setup runs. The OnApply subscription is made
        // before Setup, so an apply triggered during Setup still spawns the shared effect.
        OnAbilityAdded.Invoke(ability);
        
        ability.OnApply.AddListener(OnActiveAbilityAppliedListener);

        ability.Setup(PlayerInterface.PlayerEntity);
    }

    private void OnActiveAbilityAppliedListener(AbstractPassiveAbility ability)
    {
        if (ability.AllowVfxOnApply)
        {
            SpawnAbilityApplySharedEffect(ability);
        }
    }

    /// <summary>
    /// Spawns the pooled effect at the controller's position, parented to it. It then pushes the
    /// ability's icon texture and sprite into every matching component among the instance's
    /// children.
    /// </summary>
    private void SpawnAbilityApplySharedEffect(AbstractPassiveAbility ability)
    {
        if (SharedPassiveAbilityApplyEffectPrefab)
        {
            Transform instance = Utilities.Pool.Instance.Spawn(SharedPassiveAbilityApplyEffectPrefab, _myTransform.position, Quaternion.identity, _myTransform);
            
            // Update Texture
            {
                ParticleSystemMaterialOverride[] ssoList = instance.GetComponentsInChildren<ParticleSystemMaterialOverride>();

                for (int i = 0; i < ssoList.Length; i++)
                {
                    ssoList[i].SetTexture(ability.IconTexture);
                }
            }

            // Update Sprite
            {
                CustomChangeSpriteImage[] ccsiList = instance.GetComponentsInChildren<CustomChangeSpriteImage>();

                for (int i = 0; i < ccsiList.Length; i++)
                {
                    ccsiList[i].SetSprite(ability.Icon);
                }
            }
        }
    }

    // Resets all ability's conditions, e.g. Cooldown conditions, that need a reset on run/level start.
    public void ResetAbilities()
    {
        for (int i = 0; i < PassiveAbilitiesList.Count; i++)
        {
            PassiveAbilitiesList[i].ResetConditions();
        }
    }

    /// <summary>
    /// Bookkeeping comes first, then Unsetup detaches conditions from the player. The OnApply
    /// listener is dropped and removal announced before the object is finally destroyed.
    /// </summary>
    public void RemoveAbility(string abilityID)
    {
        if (!PassiveAbilitiesDictionary.ContainsKey(abilityID))
        {
            Debug.LogWarning("Ability not present, will not be removed");
            
            return;
        }

        AbstractPassiveAbility ability = PassiveAbilitiesDictionary[abilityID];

        PassiveAbilitiesList.Remove(ability);
        PassiveAbilitiesDictionary.Remove(ability.ID);

		// Decrement the Count if it is in the Count for Maximum
		if (ability.IsInCountForMaximum)
			CurrentPassiveAbilityCount--;
			
		ability.Unsetup();
        
        ability.OnApply.RemoveListener(OnActiveAbilityAppliedListener);
        
        OnAbilityRemoved.Invoke(ability);

        Destroy(ability.gameObject);
    }

    public void RemoveAbility(AbstractPassiveAbility ability)
    {
        RemoveAbility(ability.ID);
    }

    public void RemoveAllAbilities()
    {
        // Have to remove backwards here in order to not break the for-loop
        for (int i = PassiveAbilitiesList.Count-1; i >= 0; i--)
        {
            RemoveAbility(PassiveAbilitiesList[i]);
        }
    }
}
