/*
 * Base component for a passive ability that an owner entity carries, gated by a list of activation
 * conditions. Setup stores the owner and hands each condition three private callbacks. A condition
 * can ask to activate, which is checked against CanApply and then runs Apply. It can ask to
 * deactivate, which runs UnApply. It can also flag the ability for removal after its next apply.
 * Subclasses override Apply and UnApply, and need base.Apply so each condition's ActivateApply
 * runs and OnApply fires.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class AbstractPassiveAbility : MonoBehaviour
{
    #region Inspector
    public string ID;

    [Header("Display")]
    public string DisplayName;
    public string DisplayDescription;

    public Sprite Icon;
    public Texture2D IconTexture;
	public bool DoOverrideColor;
	public Color OverrideColor = Color.white;
	
    [Header("Pickup Sounds")]
    public AudioClipPlayData DespawnAudioPlayData;

	[Header("Display Events")]
	public bool IsInCountForMaximum = true;
	public bool IsVisibleInUI = true;
    public bool AllowFloatingTextOnSetup = true;
    public bool AllowVfxOnApply = true;

    [Header("Registering")]
    public bool CountsInFoundAbilities = true;
    
    [Header("Activation Conditions")]
    public bool CheckApplyOnSetup = true;
    
    public List<AbstractEntityActivationCondition> Conditions = new List<AbstractEntityActivationCondition>();

    [Header("Unity events for activation")]
    public PassiveAbilityEvents Events = new PassiveAbilityEvents();

    public SafeEvent<AbstractPassiveAbility> OnApply = new SafeEvent<AbstractPassiveAbility>();

    protected StatSystem.DestroyableStatEntity _destroyableStatEntity;

	private bool _shouldRemoveSelfAfterApply;
    #endregion

    #region Public Properties

    public StatSystem.DestroyableStatEntity DestroyableStatEntity
    {
        get
        {
            return _destroyableStatEntity;
        }
    }

    #endregion

    /// <summary>
    /// Returns true only when every condition's IsValid passes, stopping at the first failure; with
    /// no conditions it returns true. Some conditions change state inside IsValid (the chance
    /// condition advances its counter), so a call is not free of side effects.
    /// </summary>
    public virtual bool CanApply()
    {
        bool valid = true;

		for (int i = 0; i < Conditions.Count; i++)
		{
			if (!Conditions[i].IsValid())
			{
				valid = false;
				break;
			}
		}

		return valid;
	}

    // Resets this PassiveAbility's conditions, e.g. Cooldown conditions, that need a reset on run/level start.
	public virtual void ResetConditions()
	{
		for (int i = 0; i < Conditions.Count; i++)
		{
			Conditions[i].ResetConditions();
		}
	}

    /// <summary>
    /// Conditions are wired before the optional immediate activation, so an ability whose
    /// conditions already hold applies during setup; SetupEvent fires last, after any such apply.
    /// </summary>
    public virtual void Setup(StatSystem.DestroyableStatEntity ownerEntity)
    {
        _destroyableStatEntity = ownerEntity;

		for (int i = 0; i < Conditions.Count; i++)
		{
			Conditions[i].Setup(ownerEntity, ActivateCallback, DeactivateCallback, RemoveCallback);
		}

        if (CheckApplyOnSetup)
        {
            ActivateCallback();
        }
        
        Events.SetupEvent.Invoke();
    }

    /// <summary>
    /// If a condition flagged removal during Apply, such as a counter reaching its total, the
    /// ability removes itself only after that Apply has finished.
    /// </summary>
    private void ActivateCallback()
    {
		if (CanApply())
		{
			Events.ApplyEvent.Invoke();
			Apply();

			if (_shouldRemoveSelfAfterApply)
			{
				RemoveSelf();
			}
		}
    }

    private void DeactivateCallback()
    {
        Events.UnapplyEvent.Invoke();
        UnApply();
    }

	/// <summary>
	/// Only sets a flag; the removal itself waits for the end of the next successful activation.
	/// </summary>
	private void RemoveCallback()
	{
		_shouldRemoveSelfAfterApply = true;
	}

    public virtual void Unsetup()
    {
        Events.UnsetupEvent.Invoke();

        for (int i = 0; i < Conditions.Count; i++)
        {
            Conditions[i].Unsetup(_destroyableStatEntity);
        }
    }
    
    /// <summary>
    /// Each condition records the apply (starting a cooldown, advancing a counter) before OnApply
    /// listeners are told.
    /// </summary>
    public virtual void Apply()
	{
        for (int i = 0; i < Conditions.Count; i++)
        {
            Conditions[i].ActivateApply();
        }

        OnApply.Invoke(this);
    }
    
    public virtual void UnApply()
    {
        // Override me.
    }
    
    /// <summary>
    /// Removal goes through the player's PassiveAbilityController, which unsets and destroys this
    /// object; for an owner that is not a PlayerEntity only RemoveEvent fires.
    /// </summary>
    public void RemoveSelf()
    {
		Events.RemoveEvent.Invoke();

        if (_destroyableStatEntity is PlayerEntity)
        {
            PlayerEntity pe = _destroyableStatEntity as PlayerEntity;

            pe.GetComponentInParent<PlayerInterface>().PassiveAbilityController.RemoveAbility(this);
        }
    }

    protected virtual void Update()
    {}

    [System.Serializable]
    public class PassiveAbilityEvents
    {
        public UnityEvent SetupEvent = new UnityEvent();
        public UnityEvent UnsetupEvent = new UnityEvent();
        public UnityEvent ApplyEvent = new UnityEvent();
        public UnityEvent UnapplyEvent = new UnityEvent();
		public UnityEvent RemoveEvent = new UnityEvent();
    }
}
