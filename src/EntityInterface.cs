/*
 * Base for game entities that finds their sibling and child components, picks a visual variant,
 * and applies entity data to the stat entity and ability controller. Cache wires the components
 * and representation, and Setup then reloads default data. OnStart and OnStop add and remove the
 * death listener. Renderer visibility and stat-entity death are passed on as the
 * OnVisibilityChanged and OnEntityDied events, which carry this interface.
 */
using UnityEngine;
using UnityEngine.Events;
using StatSystem;

public abstract class EntityInterface : TargetInterface {
    public EntityData DefaultEntityData;
    public int VariantIndex;
    public bool UseRandomVariant;
    [HideInInspector]
    public EntityMovement EntityMovement;
    [HideInInspector]
    public EntityBehaviorTree BehaviorTree;

    private UILinkerEntityStatDisplay _entityStatDisplay;
    [HideInInspector]
    public EntityRepresentationController EntityRepresentationController;

    [HideInInspector]
    public ActiveAbilityController ActiveAbilityController;
    
    [HideInInspector]
    public AggroManager EntityAggroManager;
    
    //Kill
    public IDamageCarrier MyKillDamageCarrier;

    //Abstracts
    public abstract DestroyableStatEntity DestroyableStatEntity { get; }
    
    public SafeEvent<EntityInterface> OnEntityDied = new SafeEvent<EntityInterface>();

    public SafeEvent<EntityInterface, bool> OnVisibilityChanged = new SafeEvent<EntityInterface, bool>();

    public abstract EntityWeaponSystemManager WeaponSystemManager { get; }
    
    public abstract bool IsInvulnerable { get; }

    public abstract bool IsAlive { get; }

    public abstract bool IsHidden{ get; }

    public override EntityInterface AsEntityInterface {
        get { return this; }
    }

    public virtual UILinkerEntityStatDisplay EntityStatDisplay {
        get { return _entityStatDisplay; }
    }

    protected override void Cache() {
        base.Cache();

        EntityMovement = ObjectTransform.GetComponent<EntityMovement>();
        // The same movement component is also stored as the base class's MovementBase, so both
        // references point at one object.
        MovementBase = EntityMovement;

        EntityRepresentationController = ObjectTransform.GetComponent<EntityRepresentationController>();

        ActiveAbilityController = ObjectTransform.GetComponentInChildren<ActiveAbilityController>();

        EntityAggroManager = ObjectTransform.GetComponentInChildren<AggroManager>();

        _entityStatDisplay = ObjectTransform.GetComponent<UILinkerEntityStatDisplay>();

        if (EntityRepresentationController != null && EntityRepresentationController.Renderer != null) {
            // Visibility is only forwarded when a sprite renderer exists, so entities without one
            // never raise OnVisibilityChanged.
            EntityRepresentationController.Renderer.VisibilityChangedTrigger().OnVisibilityChanged.AddListener(VisibilityChangedListener);
        }

        BehaviorTree = ObjectTransform.GetComponentInChildren<EntityBehaviorTree>();

        if (UseRandomVariant) {
            // The int overload of Random.Range excludes its maximum, so with 3 variants the index
            // is 0, 1 or 2.
            VariantIndex = Random.Range(0, DefaultEntityData.Variants.Count);
        }

        if (EntityRepresentationController != null && DefaultEntityData != null) {
            // This runs after VariantIndex may have been randomized, so the chosen variant is the
            // one drawn.
            SetRepresentationToData(EntityRepresentationController, VariantIndex);
        }
    }

    protected void SetRepresentationToData(EntityRepresentationController repCont, int variantIndex){
        DefaultEntityData.SetRepresentationToData(repCont, variantIndex);
    }

    private void VisibilityChangedListener(bool value) {
        OnVisibilityChanged.Invoke(this, value);
    }
    
    protected override void Setup() {
        base.Setup();

        //Load Values
        MyKillDamageCarrier = null;

        // MyKillDamageCarrier is cleared first, so a reused entity does not keep the carrier from
        // its previous death.
        LoadDefaultEntityData();
    }

    protected override void OnStart() {
        base.OnStart();

        if (DestroyableStatEntity != null) {
            // Subscribing in OnStart and unsubscribing in OnStop keeps a single death listener
            // across repeated start/stop cycles.
            DestroyableStatEntity.OnDied.AddListener(EntityDieListener);
        }
    }

    protected override void OnStop() {
        base.OnStop();

        if (DestroyableStatEntity != null) {
            DestroyableStatEntity.OnDied.RemoveListener(EntityDieListener);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        // Only the visibility event is cleared here; OnEntityDied keeps its listeners.
        OnVisibilityChanged.ClearDelegate();
    }

    private void EntityDieListener(DestroyableStatEntity statEntity) {
        OnEntityDied.Invoke(this);
    }
    #region Data

    //Data
    public void LoadDefaultEntityData() {
        LoadEntityData(DefaultEntityData);
	}

	/// <summary>
	/// Nothing happens when either the stat entity or the data is null.
	/// </summary>
	public void LoadEntityData(EntityData data){

        if (DestroyableStatEntity != null && data != null) {
            var allowEvents = DestroyableStatEntity.AllowEvents;
            // Events are muted while Fill writes every stat, so listeners do not react to each
            // intermediate value. The previous setting is restored afterward rather than forced
            // on, so an entity that already had events muted stays muted.
            DestroyableStatEntity.AllowEvents = false;

            data.Fill(DestroyableStatEntity);

            if (ActiveAbilityController != null) {
                // The ability is looked up by the data's ID; a lookup that returns null leaves the
                // current ability in place.
                AbstractActiveAbility abi = ActiveAbilityDataManager.Instance.GetInstanceByID(data.ActiveAbilityID);

                if(abi != null) {
                    ActiveAbilityController.SetActiveAbility(abi);
                }
            }
                 
            DestroyableStatEntity.AllowEvents = allowEvents;
        }
	}

    #endregion
}
