/*
 * Acts as the player-specific front end of an entity. During Cache it finds the player's sibling
 * and child components and forwards health, boost and passive-ability events to global managers.
 * The State property switches the player between the active ship object and a separate downed
 * object, firing OnPlayerRevive or OnPlayerDown and enabling or disabling the entity's delegated
 * behaviour. Loading happens in two steps: LoadShipData sets visuals and collider tags, then
 * PostPilotLoad sets weapons, abilities and an optional saved snapshot. GetPlayerEntitySave and
 * LoadPlayerEntitySave convert stats, equipped items, passive abilities and weapon parts to and
 * from the serializable PlayerEntitySave.
 */
using UnityEngine;
using DallaTec;
using StatSystem;
using System.Collections.Generic;
using System;
using Utilities;

public class PlayerInterface : EntityInterface {

    public enum RepresentationState {
        Alive,
        Down
    }

    /// <summary>
    /// Starts as Down, so the first assignment of Alive in Setup differs from the current value and
    /// runs SetAliveState.
    /// </summary>
    private RepresentationState _state = RepresentationState.Down;

    /// <summary>
    /// Assigning goes through UpdateRepresentationState, which only runs the transition logic when
    /// the value changes. Reassigning the current state has no side effects.
    /// </summary>
    public RepresentationState State {
        get { return _state; }
        set { UpdateRepresentationState( value ); }
    }

    /// <summary>
    /// Zero-based. LoadShipData turns it into the collider tag, and PlayerRepresentationController
    /// uses it to index the trail colour list.
    /// </summary>
    public int PlayerID {
        get;
        set;
    }

    public SafeEvent OnPlayerRevive = new SafeEvent();
    public SafeEvent<PlayerInterface> OnPlayerDown = new SafeEvent<PlayerInterface>();
    public SafeEvent<PlayerInterface, DestroyPlayerEntityReasonType> OnPlayerDie = new SafeEvent<PlayerInterface, DestroyPlayerEntityReasonType>();

    [HideInInspector]
    public ScreenEdgeIndicator LocationIndicator;

    [HideInInspector]
    public PlayerShakeManager ShakeManager;

    private PlayerEntity _playerEntity = null;

    [HideInInspector]
    public PlayerWeaponComponentManager PlayerWeaponComponentManager;

    [HideInInspector]
    public PlayerItemManager ItemManager;

    private PlayerWeaponSystemManager _weaponSystemManager = null;

    [HideInInspector]
    public PlayerReticleManager ReticleManager;

    [HideInInspector]
    public PlayerRepresentationController PlayerRepresentationController;

    [HideInInspector]
    public PlayerEntityFloatingTextManager FloatingTextManager;

    [HideInInspector]
    public PlayerInputController InputController;



    [HideInInspector]
    public MovementStatBridge MovementBridge;
    [HideInInspector]
    public PlayerInteractionController InteractionController = null;
    [HideInInspector]
    public PassiveAbilityController PassiveAbilityController;
    [HideInInspector]
    public PlayerRepresentationController DownRepresentationController;
    [HideInInspector]
    public PlayerRevivalInteractable RevivalInteractable;

    public bool IsInSetup;

    public Transform PlayerDownTransform;
    /// <summary>
    /// Reads from the cached PlayerEntity, so this and IsHidden need Cache to have run first.
    /// </summary>
    public override bool IsInvulnerable {
        get { return _playerEntity.IsInvulnerable; }
    }
    /// <summary>
    /// Being alive here means the representation state, not a health check.
    /// </summary>
    public override bool IsAlive { get { return State == RepresentationState.Alive; } }
    public override bool IsHidden {
        get { return _playerEntity.IsHidden; }
    }

    public override Vector3 Facing {
        get {
            return InputController.Facing;
        }
    }


    public PlayerEntity PlayerEntity {
        get { return _playerEntity; }
    }

    public override DestroyableStatEntity DestroyableStatEntity {
        get { return _playerEntity; }
    }

    public PlayerWeaponSystemManager PlayerWeaponSystemManager {
        get { return _weaponSystemManager; }
    }

    public override EntityWeaponSystemManager WeaponSystemManager {
        get { return _weaponSystemManager; }
    }

    /// <summary>
    /// Runs before Setup, and every later method relies on the references gathered here. The event
    /// listeners are added here rather than in OnStart, so they stay attached across stop and start
    /// cycles.
    /// </summary>
    protected override void Cache() {
        base.Cache();
        DefaultEntityData = ShipDataManager.Instance.GetShipByID( ShipDataManager.Instance.DEFAULT_SHIP_NAME );

        _playerEntity = ObjectTransform.GetComponent<PlayerEntity>();

        InputController = ObjectTransform.GetComponent<PlayerInputController>();

        InteractionController = ObjectTransform.GetComponentInChildren<PlayerInteractionController>();
        MovementBridge = ObjectTransform.GetComponentInChildren<MovementStatBridge>();
        // The downed representation lives on PlayerDownTransform, a separate object that must
        // carry its own representation controller and revival interactable.
        DownRepresentationController = PlayerDownTransform.GetComponent<PlayerRepresentationController>();
        RevivalInteractable = PlayerDownTransform.GetComponent<PlayerRevivalInteractable>();
        ItemManager = ObjectTransform.GetComponent<PlayerItemManager>();
        _weaponSystemManager = ObjectTransform.GetComponent<PlayerWeaponSystemManager>();
        PassiveAbilityController = ObjectTransform.GetComponentInChildren<PassiveAbilityController>();
        // The as cast yields null if the base representation controller is not a
        // PlayerRepresentationController. OnHiddenChanged and LoadShipData use this reference.
        PlayerRepresentationController = EntityRepresentationController as PlayerRepresentationController;
        ReticleManager = ObjectTransform.GetComponentInChildren<PlayerReticleManager>();
        ShakeManager = ObjectTransform.GetComponent<PlayerShakeManager>();
        PlayerWeaponComponentManager = ObjectTransform.GetComponentInChildren<PlayerWeaponComponentManager>();
        FloatingTextManager = ObjectTransform.GetComponentInChildren<PlayerEntityFloatingTextManager>();
        EntityMovement.OnEntityBoost.AddListener( PlayerReferenceManager.Instance.UpdatePlayerDashed );
        DamageReciever.OnChangeHealthAttempt.AddListener( OnChangeHealthAttemptListener );
        PassiveAbilityController.OnAbilityAdded.AddListener( OnPassiveAbilityAddedListener );
    }

    private void OnPassiveAbilityAddedListener( AbstractPassiveAbility ability ) {
        if ( ability.CountsInFoundAbilities ) {
            AccountReferenceManager.Instance.GlobalProgressionManager.AcquirePassiveAbility( ability.ID );
        }
    }

    /// <summary>
    /// Only negative amounts are reported as damage to the reference manager. Zero or positive
    /// changes are ignored.
    /// </summary>
    private void OnChangeHealthAttemptListener( IDamageReceiver receiver, IDamageCarrier carrier, float amount ) {
        if ( amount < 0 )
            PlayerReferenceManager.Instance.UpdatePlayerDamaged();
    }

    /// <summary>
    /// Switching to Alive here activates the ship object and fires OnPlayerRevive, because _state
    /// starts as Down.
    /// </summary>
    protected override void Setup() {
        base.Setup();
        State = RepresentationState.Alive;
    }

    /// <summary>
    /// Hidden-state listening is paired with the removal in OnStop, so it is only active while the
    /// interface is running.
    /// </summary>
    protected override void OnStart() {
        base.OnStart();
        _playerEntity.OnIsHiddenChanged.AddListener( OnHiddenChanged );
    }

    protected override void OnStop() {
        base.OnStop();
        _playerEntity.OnIsHiddenChanged.RemoveListener( OnHiddenChanged );
    }

    /// <summary>
    /// OnPlayerDie fires while State still holds its previous value. Only afterwards does the
    /// switch to Down fire OnPlayerDown.
    /// </summary>
    public void DeadBeforeDestroy( DestroyPlayerEntityReasonType reason ) {
        OnPlayerDie.Invoke( this, reason );
        State = RepresentationState.Down;
    }

    private void OnHiddenChanged( DestroyableStatEntity entity, bool isHidden ) {
        PlayerRepresentationController.SetHiddenState( isHidden );
    }

    /// <summary>
    /// Copies the per-player gameplay settings onto the input, shake and reticle components.
    /// ShootIgnoresRotation is set to true whatever the settings say.
    /// </summary>
    public void LoadGameplaySettings( PlayerData.PlayerGameplaySettings settings ) {

        ShakeManager.useGUILayout = settings.ControllerVibration;
        InputController.AutoShoot = settings.AutoShoot;
        InputController.ShootIgnoresRotation = true;

        InputController.UseMaxSpeedScaling = settings.MovementSensitivity;

        InputController.UseMaxAngularSpeedScaling = settings.RotationSensitivity;
        ShakeManager.UseControllerShake = settings.ControllerVibration;
        InputController.BoostToAim = settings.BoostToDirection;
        InputController.UseAimAdjustInterpolation = settings.AimAdjustInterpolation;

        ReticleManager.SetShowingReticles( settings.ShowAimingReticle );
        ReticleManager.SetUseCrosshair( settings.UseCrosshairOnControllers );
    }

    /// <summary>
    /// Sets both the active and the downed representation from the same data and sprite index, so
    /// the two match.
    /// </summary>
    public void LoadShipData( PlayerEntityData data, int spriteIndex, PlayerEntitySave save = null, bool useArmory = false ) {
        LoadEntityData( data );

        // A gamepad number of 0 leaves UseEventPointerCheck as it is. Any other number turns it
        // off.
        if ( InputManager.GetPlayerGamepadNumber( PlayerID ) != 0 ) {
            InputController.UseEventPointerCheck = false;
        }

        data.SetRepresentationToData( PlayerRepresentationController, spriteIndex );
        data.SetRepresentationToData( DownRepresentationController, spriteIndex );
        // Tags every main collider by player number. For example, PlayerID 0 gives "Player 1" and
        // PlayerID 1 gives "Player 2".
        for ( int i = 0; i < EntityRepresentationController.MainColliders.Length; i++ ) {
            EntityRepresentationController.MainColliders[i].gameObject.tag = "Player " + ( PlayerID + 1 );
        }

    }

    /// <summary>
    /// Second load step, after LoadShipData. Without a save, the weapon comes from the data, innate
    /// passive abilities are added and free armory components are handed out. With a save, the
    /// weapon manager is prepared and the snapshot is restored instead.
    /// </summary>
    public void PostPilotLoad( PlayerEntityData data, PlayerEntitySave save = null, bool useArmory = false ) {


        if ( save == null ) {
            PlayerWeaponComponentManager.InitializeFromData( data, useArmory );
        }
        else {
            PlayerWeaponComponentManager.InitializePrepareForLoad();
        }

        // Floating texts are switched off around the restore and back on afterwards, so nothing
        // added while loading shows a text.
        if ( save != null ) {
            FloatingTextManager.CanShowTexts = false;
            LoadPlayerEntitySave( save );
            FloatingTextManager.CanShowTexts = true;
        }
        else {

            FloatingTextManager.CanShowTexts = false;
            List<string> ability = ShipDataManager.Instance.InnatePassiveAbilities;
            for ( int i = 0; i < ability.Count; i++ ) {
                PassiveAbilityController.AddAbility( ability[i] );
            }
            FloatingTextManager.CanShowTexts = true;
        }

        // Free components are only given when no save is restored, and only when the armory map
        // exists.
        if ( save == null && ( LobbyArmoryManager.PlayerFreeComponentsMap != null ) ) {
            LobbyArmoryManager.GivePlayerFreeComponents(this);
        }
    }

    /// <summary>
    /// _state is written after the switch, so SetAliveState and SetDownState still see the old
    /// state while they run.
    /// </summary>
    private void UpdateRepresentationState( RepresentationState newState ) {
        if ( newState != _state ) {
            switch ( newState ) {
                case RepresentationState.Alive:
                    SetAliveState();
                    break;
                case RepresentationState.Down:
                    SetDownState();
                    break;
            }
        }
        _state = newState;
    }

    /// <summary>
    /// Deactivates the downed object before activating the ship object, so only one of the two is
    /// active.
    /// </summary>
    private void SetAliveState() {
        PlayerDownTransform.gameObject.SetActive( false );
        ObjectTransform.gameObject.SetActive( true );


        // _state still holds the previous state here, so delegated enabling runs when coming back
        // from Down.
        if ( _state != RepresentationState.Alive ) {
            OnDelegatedEnable();
        }
        OnPlayerRevive.Invoke();
    }

    /// <summary>
    /// Places the downed object at the ship's last position and rotation as it takes the ship's
    /// place.
    /// </summary>
    private void SetDownState() {
        ObjectTransform.gameObject.SetActive( false );
        PlayerDownTransform.gameObject.SetActive( true );
        PlayerDownTransform.position = Position;
        PlayerDownTransform.rotation = ObjectTransform.rotation;


        // OnPlayerDown fires before delegated disabling. On the Alive path, by contrast, enabling
        // comes before OnPlayerRevive.
        OnPlayerDown.Invoke( this );
        if ( _state != RepresentationState.Down ) {
            OnDelegatedDisable();
        }
    }

    /// <summary>
    /// Serializable snapshot of stats, equipped items, passive abilities and weapon parts.
    /// GetPlayerEntitySave fills it and LoadPlayerEntitySave applies it.
    /// </summary>
    [System.Serializable]
    public class PlayerEntitySave {

        [System.Serializable]
        public class ConsumableStatData {
            public StatType Type;
            public float BaseValue;
            public float CurrentValue;
        }

        [System.Serializable]
        public class NonConsumableStatData {
            public StatType Type;
            public float BaseValue;
        }

        public List<ConsumableStatData> ConsumableStats = new List<ConsumableStatData>();
        public List<NonConsumableStatData> NonConsumableStats = new List<NonConsumableStatData>();
        /// <summary>
        /// Items are stored by slot type and item ID, and only for occupied slots.
        /// </summary>
        public List<KeyValuePair<EquippableItemSlotType, string>> EquippedItems = new List<KeyValuePair<EquippableItemSlotType, string>>();
        public List<string> PassiveAbilityIDs = new List<string>();
        public string WeaponDefinitionID = string.Empty;
        /// <summary>
        /// Holds one entry per weapon component slot in slot order, with an empty string for an
        /// empty slot, so the list index is the slot index.
        /// </summary>
        public List<string> WeaponComponentIDs = new List<string>();

        /// <summary>
        /// Resets to empty lists and an empty weapon definition ID so the instance can be refilled.
        /// </summary>
        public void Clear() {
            ConsumableStats.Clear();
            NonConsumableStats.Clear();
            EquippedItems.Clear();
            PassiveAbilityIDs.Clear();
            WeaponDefinitionID = string.Empty;
            WeaponComponentIDs.Clear();
        }
    }

    /// <summary>
    /// Builds a new snapshot from the live state. Consumable stats keep both base and current
    /// values; non-consumable stats keep only the base value.
    /// </summary>
    public PlayerEntitySave GetPlayerEntitySave() {
        PlayerEntitySave save = new PlayerEntitySave();
        save.ConsumableStats.Clear();
        for ( int i = 0; i < _playerEntity.ConsumableStats.Count; i++ ) {
            PlayerEntitySave.ConsumableStatData statData = new PlayerEntitySave.ConsumableStatData();
            statData.Type = _playerEntity.ConsumableStats[i].StatType;
            statData.BaseValue = _playerEntity.ConsumableStats[i].BaseValue;
            statData.CurrentValue = _playerEntity.ConsumableStats[i].CurrentValue;
            save.ConsumableStats.Add( statData );
        }

        save.NonConsumableStats.Clear();
        for ( int i = 0; i < _playerEntity.NonConsumableStats.Count; i++ ) {
            PlayerEntitySave.NonConsumableStatData statData = new PlayerEntitySave.NonConsumableStatData();
            statData.Type = _playerEntity.NonConsumableStats[i].StatType;
            statData.BaseValue = _playerEntity.NonConsumableStats[i].BaseValue;
            save.NonConsumableStats.Add( statData );
        }
        save.EquippedItems.Clear();

        for ( int i = 0; i < ItemManager.ItemSlotList.Count; i++ ) {
            if ( ItemManager.ItemSlotList[i].HasItem ) {
                EquippableItemSlot slot = ItemManager.ItemSlotList[i];
                save.EquippedItems.Add( new KeyValuePair<EquippableItemSlotType, string>( slot.SlotType, slot.Item.Data.ID ) );
            }
        }

        save.PassiveAbilityIDs.Clear();
        for ( int i = 0; i < PassiveAbilityController.PassiveAbilitiesList.Count; i++ ) {
            save.PassiveAbilityIDs.Add( PassiveAbilityController.PassiveAbilitiesList[i].ID );
        }

        // Stays empty when no weapon definition is slotted, which LoadPlayerEntitySave logs as an
        // error.
        save.WeaponDefinitionID = string.Empty;
        if ( PlayerWeaponComponentManager.WeaponDefinitionSlot.HasReference ) {
            save.WeaponDefinitionID = PlayerWeaponComponentManager.WeaponDefinitionSlot.WeaponDefinitionReference.ID;
        }

        save.WeaponComponentIDs.Clear();
        // Example: slots holding A, nothing and C give ["A", "", "C"]. LoadPlayerEntitySave reads
        // this back by equipping A into slot 0 and C into slot 2.
        for ( int i = 0; i < PlayerWeaponComponentManager.WeaponComponentSlots.Count; i++ ) {
            WeaponComponentSlot slot = PlayerWeaponComponentManager.WeaponComponentSlots[i];
            if ( slot.HasReference ) {
                save.WeaponComponentIDs.Add( slot.WeaponComponentReference.ID );
            }
            else {
                save.WeaponComponentIDs.Add( string.Empty );
            }
        }

        return save;
    }

    /// <summary>
    /// Applies a snapshot onto the loaded entity in this order: stats, items, passive abilities,
    /// weapon definition, then weapon components. Every saved stat type is looked up on the entity.
    /// </summary>
    [TODO( "Fixme :: this and saving needs some more work!" )]
    public void LoadPlayerEntitySave( PlayerEntitySave entitySave ) {
        for ( int i = 0; i < entitySave.ConsumableStats.Count; i++ ) {
            // The explicit cast requires the stat for a saved consumable type to be a
            // ConsumableStat.
            ConsumableStat stat = ( ConsumableStat )_playerEntity.GetStatOfType( entitySave.ConsumableStats[i].Type );

            stat.BaseValue = entitySave.ConsumableStats[i].BaseValue;
            stat.CurrentValue = entitySave.ConsumableStats[i].CurrentValue;
        }
        for ( int i = 0; i < entitySave.NonConsumableStats.Count; i++ ) {
            NonConsumableStat stat = _playerEntity.GetStatOfType( entitySave.NonConsumableStats[i].Type );
            stat.BaseValue = entitySave.NonConsumableStats[i].BaseValue;
        }

        // Each item is rebuilt from its saved ID and equipped into its saved slot.
        // PlayerItemManager.EquipItem first unequips whatever that slot holds.
        for ( int i = 0; i < entitySave.EquippedItems.Count; i++ ) {
            EquippableItemSlotType type = entitySave.EquippedItems[i].Key;
            ItemData data = ItemDataManager.Instance.GetByID( entitySave.EquippedItems[i].Value );
            EquippableItem item = ItemDataManager.Instance.GetEquippableItemFromItemData( data );
            ItemManager.EquipItem( item, type );
        }

        for ( int i = 0; i < entitySave.PassiveAbilityIDs.Count; i++ ) {
            PassiveAbilityController.AddAbility( entitySave.PassiveAbilityIDs[i] );
        }

        // weapons
        if ( !string.IsNullOrEmpty( entitySave.WeaponDefinitionID ) ) {
            // The index comes from the shared weapon component manager. -1 is the slot argument
            // for the definition, while components below pass their list position.
            int index = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetIndexOfDefinitionID( entitySave.WeaponDefinitionID );
            PlayerWeaponComponentManager.Equip( true, entitySave.WeaponDefinitionID, index, -1 );
        }
        else {
            Debug.LogError( "Save contains empty weapon definition ID" );
        }

        // Empty IDs are skipped, leaving those slots untouched.
        for ( int i = 0; i < entitySave.WeaponComponentIDs.Count; i++ ) {
            string ID = entitySave.WeaponComponentIDs[i];
            if ( !string.IsNullOrEmpty( ID ) ) {
                int index = PlayerReferenceManager.Instance.SharedPlayerWeaponComponentManager.GetIndexOfComponentID( ID );
                PlayerWeaponComponentManager.Equip( false, ID, index, i );
            }
        }

    }

    /// <summary>
    /// Notifies the player reference manager that this player is gone.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        PlayerReferenceManager.Instance.FromPlayerDestroyed( this );
    }
}
