/*
 * Developer panel that lets a tester pick players with per-player toggles and then apply debug
 * actions to them: stat edits, ammo refill or drain, healing, shields, kill, revive, respawn,
 * invulnerability, hiding, aim rotation, save and load, and repositioning. SetupOnce must run
 * first. It builds the forbidden-state lists, wires every button and slider in SetupBindings, and
 * then syncs the toggles; RefreshPlayers runs again on activation and on scene change. Each action
 * asks GetSelectedPlayers for the toggled players whose state is not forbidden, gets null when
 * none qualify, and then calls into each player's entity or the PlayerReferenceManager.
 */
using System;
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DeveloperPanelBasicStatEntityOptions : DeveloperPanel
{
    [Header ("Refresh")]
    public Button ButtonRefreshPlayers;

    [Header ("Player Toggles")]
    public List<Toggle> TogglesPerPlayer = new List<Toggle>();
    /// <summary>
    /// When true, RefreshPlayers switches on toggle 0 if at least one toggle is interactable and
    /// none is on.
    /// </summary>
    public bool SetDefaultFirstPlayer = true;


    [Header ("Per Player Buttons")]
    public Button ButtonKillPlayer;
    public Button ButtonRevivePlayer;
    public Button ButtonRespawnPlayer;
    public Button ButtonRefillAllAmmoTypesToFull;
    public Button ButtonEmptyAllAmmoTypes;
    public Text AmmoTypeText;
    /// <summary>
    /// Picks one ammo type by index, or the top position for all types; the refill and empty
    /// buttons read it at click time.
    /// </summary>
    public Slider AmmoTypeSlider;

    [Header ("Run-time")] 
    private string[] AmmoNames;
    
    //stats
    [Header ("Edit-time")] 
    public Text StatTypeText;
    /// <summary>
    /// Whole-number index into StatNames and, cast to StatType, into each entity's StatMappedList.
    /// </summary>
    public Slider StatTypeSlider;

    public Text StatValueText;

    /// <summary>
    /// Amount from -100 to 100, applied as an absolute value or, with StatIsPercentageToggle on, as
    /// a percentage of the stat's FinalValue.
    /// </summary>
    public Slider StatValueSlider;

    public Toggle StatIsPercentageToggle;

    public Button StatApplyButton;
    
    [Header ("Run-time")]
    public String[] StatNames;

    [Header ("Edit-time")]
    public Button ButtonFullyHeal;
    public Button ButtonFullShield;
    public Button ButtonBreakShield;
    public Button ButtonFullyDamagePlayer;
    public Button ButtonSavePlayerEntity;
    public Button ButtonLoadPlayerEntity;
    public Button ButtonResetDeathCount;

    public Button ButtonInvulnerableTrue;
    public Button ButtonInvulnerableFalse;
    public Button ButtonHiddenTrue;
    public Button ButtonHiddenFalse;

    public Button ButtonTurnToAimTrue;
    public Button ButtonTurnToAimFalse;

    public Button ButtonRemovePassiveAbilitiesSelected;

    public Button ButtonRestuckReposition;
    /// <summary>
    /// Starting distance pushed into SliderRestuckRepositionDistance during setup; the slider's
    /// listener writes it to TextRestuckRepositionDistance.
    /// </summary>
    public float InitialSliderRestuckRepositionDistance = 5f;
    public Slider SliderRestuckRepositionDistance;
    public Text TextRestuckRepositionDistance;
    public Button ButtonForgetPlayer;
    /// <summary>
    /// Only colliders on these layers are found by the circle cast in
    /// SelectedPlayerEnemiesForgetPlayer.
    /// </summary>
    public LayerMask EnemyLayerMask;

    /// <summary>
    /// The alive filter forbids only Dead, so Down players still count as alive for every action
    /// that uses GetSelectedAlivePlayers.
    /// </summary>
    [Header ("All Players")] 
    private List<PlayerData.PlayerState> AliveForbiddenPlayerStatesList = new List<PlayerData.PlayerState> { PlayerData.PlayerState.Dead };
    /// <summary>
    /// The dead filter forbids Alive and Down, so GetSelectedDeadPlayers keeps Dead players and
    /// players in any other state.
    /// </summary>
    private List<PlayerData.PlayerState> DeadForbiddenPlayerStatesList = new List<PlayerData.PlayerState> { PlayerData.PlayerState.Alive, PlayerData.PlayerState.Down };

    [Header("Custom")]
    public KeyCode ToggleInvulnerabilityKey = KeyCode.I;
    
    public override void RefreshOnSceneChanged(DeveloperOptions options, int panelIndex)
    {
        base.RefreshOnSceneChanged(options, panelIndex);

        // The active player count can differ after a scene change, so the toggles are re-synced.
        RefreshPlayers();
    }

    public override void SetupOnce(DeveloperOptions options, int panelIndex)
    {
        base.SetupOnce(options, panelIndex);

        // Both filters are rebuilt with the same contents as their initializers before any binding
        // can read them.
        AliveForbiddenPlayerStatesList = new List<PlayerData.PlayerState> { PlayerData.PlayerState.Dead };
        DeadForbiddenPlayerStatesList = new List<PlayerData.PlayerState> { PlayerData.PlayerState.Alive, PlayerData.PlayerState.Down };
        
        // Bindings come first: SetupBindings clears every toggle, and the RefreshPlayers call
        // after it enables toggles for active players and selects the default one.
        SetupBindings();

        RefreshPlayers();
    }
    
    public override void Activate()
    {
        base.Activate();

        // Re-syncs the toggles each time the panel opens, so they match the current active player
        // count.
        RefreshPlayers();
    }

    public void Update()
    {
    }

    #region cached features
    /// <summary>
    /// Toggled players not in the Dead state, or null when none qualify.
    /// </summary>
    private List<PlayerInterface> GetSelectedAlivePlayers()
    {
        return GetSelectedPlayers(AliveForbiddenPlayerStatesList);
    }

    /// <summary>
    /// Toggled players that are neither Alive nor Down, or null when none qualify; respawn uses it.
    /// </summary>
    private List<PlayerInterface> GetSelectedDeadPlayers()
    {
        return GetSelectedPlayers(DeadForbiddenPlayerStatesList);
    }

    /// <summary>
    /// Same walk as GetSelectedPlayers but ignores the toggles; a null forbidden list accepts every
    /// state. It returns null, not an empty list, when no active player passes or the manager is
    /// missing, so callers test for null.
    /// </summary>
    public List<PlayerInterface> GetAllPlayers(List < PlayerData.PlayerState > forbiddenPlayerStates = null)
    {
        var players = new List<PlayerInterface>();
        if (PlayerReferenceManager.RawInstance != null)
        {
            PlayerReferenceManager.RawInstance.ForeachActivePlayer((PlayerData pdata) =>
            {
                if (IsPlayerValidStates(pdata.PlayerID, forbiddenPlayerStates) )
                {
                    players.Add(pdata.SessionData.Interface);
                }
            });
            
            if (players.Count < 1)
            {
                Debug.LogError("No players selected");
                return null;
            }
            return players;
        }
        else
        {
            Debug.LogError("PlayerReferenceManager is null!");
            return null;
        }
    }

    /// <summary>
    /// Visits each active player through the manager and keeps those whose toggle at index PlayerID
    /// is on and whose state is allowed, collecting their session interface.
    /// </summary>
    private List<PlayerInterface> GetSelectedPlayers(List < PlayerData.PlayerState > forbiddenPlayerStates = null)
    {
        var players = new List<PlayerInterface>();
        if (PlayerReferenceManager.RawInstance != null)
        {
            PlayerReferenceManager.RawInstance.ForeachActivePlayer((PlayerData pdata) =>
            {
                // The toggle is checked first, so with && a player whose toggle is off never has
                // its state looked up.
                if (TogglesPerPlayer[pdata.PlayerID].isOn && IsPlayerValidStates(pdata.PlayerID, forbiddenPlayerStates) )
                {
                    players.Add(pdata.SessionData.Interface);
                }
            });
            
            // An empty result is logged and turned into null; every action checks for null and
            // then does nothing.
            if (players.Count < 1)
            {
                Debug.LogError("No players selected");
                return null;
            }
            return players;
        }
        else
        {
            Debug.LogError("PlayerReferenceManager is null!");
            return null;
        }
    }
    
    /// <summary>
    /// Enables toggle i only when i is below the active player count, so active players are taken
    /// to hold IDs 0 to count-1. With 4 toggles and 2 active players, toggles 2 and 3 are disabled
    /// and switched off; if toggles 0 and 1 are both off, toggle 0 is switched on.
    /// </summary>
    private void RefreshPlayers()
    {
        if (PlayerReferenceManager.RawInstance != null)
        {
            //how many players are playing?
            int playerCount = PlayerReferenceManager.Instance.ActivePlayerCount;
            int selectedPlayers = 0;
            int interactablePlayers = 0;
            for (int i = 0; i < TogglesPerPlayer.Count; i++)
            {
                // The assignment inside the condition sets interactable and tests the new value in
                // one step.
                if ((TogglesPerPlayer[i].interactable = (i < playerCount)) == false)
                {
                    //toggle off anything outside of the active player range
                    TogglesPerPlayer[i].isOn = false;
                }
    
                if (TogglesPerPlayer[i].isOn)
                {
                    selectedPlayers++;
                }
    
                if (TogglesPerPlayer[i].interactable)
                {
                    interactablePlayers++;
                }
            }
            //set the first player true, if has players potentially toggled
            if (SetDefaultFirstPlayer && interactablePlayers > 0 && selectedPlayers < 1)
            {
                // Only toggle 0 is forced on; the interactablePlayers check keeps this from
                // selecting a player when nobody is active.
                TogglesPerPlayer[0].isOn = true;
            }
        }
    }

    /// <summary>
    /// True for a non-negative index below the active player count, and false whenever the manager
    /// is missing.
    /// </summary>
    private bool DoesPlayerExist(int index)
    {
        return (index >= 0 && PlayerReferenceManager.RawInstance != null && PlayerReferenceManager.Instance.ActivePlayerCount > index);
    }

    private bool IsPlayerValidAlive(int index)
    {
        // Only the Dead state fails here; Down counts as alive, matching the alive filter list.
        return (PlayerReferenceManager.RawInstance != null && PlayerReferenceManager.Instance.GetPlayer(index).SessionData.State != PlayerData.PlayerState.Dead);
    }
    
    
    /// <summary>
    /// Looks the player up by ID and rejects it if its session state matches any entry in the list;
    /// a null list allows all states, and a missing manager rejects every player.
    /// </summary>
    private bool IsPlayerValidStates(int index, List < PlayerData.PlayerState > forbiddenPlayerStates)
    {
        if (PlayerReferenceManager.RawInstance == null)
            return false;
     
        var playerData = PlayerReferenceManager.Instance.GetPlayer(index);

        if (forbiddenPlayerStates == null)
            return true;

        for (int i = 0; i < forbiddenPlayerStates.Count; i++)
        {
            if (playerData.SessionData.State == forbiddenPlayerStates[i])
                return false;
        }

        return true;
    }
    #endregion
    


    private void SetupBindings()
    {
        //Players
        for (int i = 0; i < TogglesPerPlayer.Count; i++)
        {
            // All toggles start off; the RefreshPlayers call after setup picks the default
            // selection.
            TogglesPerPlayer[i].isOn = false;
        }
        ButtonRefreshPlayers.onClick.AddListener(RefreshPlayers);
        ButtonRefillAllAmmoTypesToFull.onClick.AddListener(SelectedPlayerRefillAllAmmoToFull);
        ButtonEmptyAllAmmoTypes.onClick.AddListener(SelectedPlayerEmptyAllAmmo);
        //build ammo names
        var ammoArray = (AmmoType[]) Enum.GetValues(typeof(AmmoType));
        AmmoNames = new string[ammoArray.Length + 1]; //1 extra for "All" option
        for (int i = 0; i < ammoArray.Length; i++)
        {
            AmmoNames[i] = ammoArray[i].ToString();
        }
        // With three AmmoType values, AmmoNames holds their names at 0 to 2 and "All" at 3, so the
        // slider runs from 0 to 3.
        AmmoNames[AmmoNames.Length-1] = "All";
        AmmoTypeSlider.minValue = 0;
        AmmoTypeSlider.maxValue = AmmoNames.Length - 1;
        // The default position is the last index, so the ammo buttons act on all types until the
        // slider is moved.
        AmmoTypeSlider.value = AmmoNames.Length - 1;
        // This slider does not set wholeNumbers, so its value is rounded before it indexes the
        // names.
        AmmoTypeText.text = AmmoNames[Mathf.RoundToInt(AmmoTypeSlider.value)];
        AmmoTypeSlider.onValueChanged.AddListener(OnAmmoTypeValueChanged);
        
        //stats
        var statsArray = (StatType[]) Enum.GetValues(typeof(StatType));
        StatNames = new string[statsArray.Length];
        for (int i = 0; i < statsArray.Length; i++)
        {
            StatNames[i] = statsArray[i].ToString();
        }
        
        // Whole-number steps from 0 to the last index, so each position maps to exactly one
        // StatType name.
        StatTypeSlider.wholeNumbers = true;
        StatTypeSlider.minValue = 0;
        StatTypeSlider.maxValue = StatNames.Length - 1;
        StatTypeSlider.value = 0;
        StatTypeText.text = StatNames[Mathf.RoundToInt(StatTypeSlider.value)];
        StatTypeSlider.onValueChanged.AddListener(OnStatTypeValueChanged);
        StatApplyButton.onClick.AddListener(OnStatApplyClicked);
        StatIsPercentageToggle.onValueChanged.AddListener(OnStatIsPercentageToggleChanged);
        StatValueSlider.wholeNumbers = true;
        StatValueSlider.minValue = -100;
        StatValueSlider.maxValue = 100;
        StatValueSlider.value = 0;
        // Called once by hand before the listener is attached, so the value label shows its
        // starting text.
        OnStatValueSliderChanged(StatValueSlider.value);
        StatValueSlider.onValueChanged.AddListener(OnStatValueSliderChanged);
        
        //player options
        ButtonKillPlayer.onClick.AddListener(SelectedPlayerKill);
        ButtonBreakShield.onClick.AddListener(SelectedPlayerBreakShield);
        ButtonFullyHeal.onClick.AddListener(SelectedPlayerFullyHeal);
        ButtonFullShield.onClick.AddListener(SelectedPlayerFullShield);
        ButtonRevivePlayer.onClick.AddListener(SelectedPlayerRevive);
        ButtonRespawnPlayer.onClick.AddListener(SelectedPlayerRespawn);
        ButtonFullyDamagePlayer.onClick.AddListener(SelectedPlayerFullyDamage);
        ButtonSavePlayerEntity.onClick.AddListener(SelectedPlayerSaveEntity);
        ButtonLoadPlayerEntity.onClick.AddListener(SelectedPlayerLoadEntity);
        ButtonResetDeathCount.onClick.AddListener(SelectedPlayerResetDeathCount);
        ButtonRemovePassiveAbilitiesSelected.onClick.AddListener(SelectedPlayerRemovePassiveAbilities);
        //invulnerable
        ButtonInvulnerableTrue.onClick.AddListener(SelectedPlayerInvulnerableTrue);
        ButtonInvulnerableFalse.onClick.AddListener(SelectedPlayerInvulnerableFalse);
        //hide
        ButtonHiddenTrue.onClick.AddListener(SelectedPlayerHiddenTrue);
        ButtonHiddenFalse.onClick.AddListener(SelectedPlayerHiddenFalse);

        ButtonTurnToAimTrue.onClick.AddListener(SelectedPlayerMovementRotationTrue);
        ButtonTurnToAimFalse.onClick.AddListener(SelectedPlayerMovementRotationFalse);
        
        ButtonRestuckReposition.onClick.AddListener(SelectedPlayerRestuckReposition);
        // The label shows the distance rounded to a whole number.
        SliderRestuckRepositionDistance.onValueChanged.AddListener((t) => TextRestuckRepositionDistance.text = t.ToString("0"));
        // Set after the listener is attached, so a change to the starting value also updates the
        // label.
        SliderRestuckRepositionDistance.value = InitialSliderRestuckRepositionDistance;

        ButtonForgetPlayer.onClick.AddListener(SelectedPlayerEnemiesForgetPlayer);
    }

    /// <summary>
    /// Reads the slider rather than the passed value; both carry the same number when the slider
    /// fires the event.
    /// </summary>
    void OnAmmoTypeValueChanged(float value)
    {
        AmmoTypeText.text = AmmoNames[Mathf.RoundToInt(AmmoTypeSlider.value)];
    }
    void OnStatTypeValueChanged(float value)
    {
        StatTypeText.text = StatNames[Mathf.RoundToInt(StatTypeSlider.value)];
    }
    /// <summary>
    /// Formats the slider value as a whole number, adding a % suffix when the percentage toggle is
    /// on, giving for example 25 or 25%.
    /// </summary>
    void OnStatValueSliderChanged(float value)
    {
        if (StatIsPercentageToggle.isOn)
        {
            StatValueText.text = StatValueSlider.value.ToString("0") + "%";
        }
        else
        {
            StatValueText.text = StatValueSlider.value.ToString("0");
        }
    }

    /// <summary>
    /// Redraws the label so the % suffix follows the toggle.
    /// </summary>
    void OnStatIsPercentageToggleChanged(bool value)
    {
        OnStatValueSliderChanged(StatValueSlider.value);
    }
    
    

    /// <summary>
    /// Applies the chosen amount to each selected alive player. The stat index is cast to StatType
    /// and also used as the index into StatMappedList, so the enum order and the list order must
    /// match.
    /// </summary>
    void OnStatApplyClicked()
    {
        StatType statType = (StatType)Mathf.RoundToInt(StatTypeSlider.value);
        bool statIsPercentage = StatIsPercentageToggle.isOn;
        float statValue = StatValueSlider.value;
        
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                float trueStatValue = statValue;
                if (statIsPercentage)
                {
                    // Percent of the stat's FinalValue: 50% of a FinalValue of 200 gives 100, and
                    // -50% gives -100.
                    trueStatValue = trueStatValue / 100f * players[i].PlayerEntity.StatMappedList[(int)statType].FinalValue;
                }
                //cached features:
                if (statType == StatType.Health)
                {
                    // Health goes through ChangeHealth with false, for positive and negative
                    // amounts alike.
                    players[i].PlayerEntity.ChangeHealth(trueStatValue, false);
                }
                else if (statType == StatType.Shield)
                {
                    // A positive shield amount does nothing; only reductions are applied.
                    if (trueStatValue < 0)
                    {
                        //cache features: if shield is less than 0 we can deplete shield, only if it's > 0 though.
                        trueStatValue = -Mathf.Min(Mathf.Abs(trueStatValue), players[i].PlayerEntity.Shield);
                        // Clamped to the current shield: -30 with 10 shield left becomes -10, so
                        // no more than the remaining shield is removed.
                        players[i].PlayerEntity.ChangeHealth(trueStatValue, true); //(deplete = true)
                    }
                }
                else
                {
                    // Any other stat: consumable stats change CurrentValue and the rest change
                    // BaseValue, by the amount as given.
                    NonConsumableStat stat = players[i].PlayerEntity.StatMappedList[(int)statType];
                    if (stat is ConsumableStat)
                    {
                        var consumableStat = stat as ConsumableStat;
                        consumableStat.CurrentValue += trueStatValue;
                    }
                    else
                    {
                        stat.BaseValue += trueStatValue;
                    }
                }
            }
        }
    }

    
    /// <summary>
    /// For each selected alive player, finds enemies within radius 20 of it and clears the Target
    /// variable on their behavior trees.
    /// </summary>
    void SelectedPlayerEnemiesForgetPlayer()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                Vector2 position = players[i].PlayerEntity.transform.position;

                // A zero-distance cast in a zero direction reports only the colliders overlapping
                // the circle at the player's position, limited to EnemyLayerMask.
                RaycastHit2D[] hitAllAround = Physics2D.CircleCastAll(position, 20, Vector2.zero, 0, EnemyLayerMask.value);
                for (int j = 0; j < hitAllAround.Length; j++)
                {
                    // Hits may land on child colliders, so the EnemyEntity is taken from the
                    // parent chain; an enemy with several colliders is handled once per hit.
                    EnemyEntity enemy = hitAllAround[j].transform.GetComponentInParent<EnemyEntity>();

                    EntityBehaviorTree enemyBehaviorTree = enemy.GetComponent<EntityBehaviorTree>();

                    // An enemy without an EntityBehaviorTree is logged with the enemy as context
                    // and skipped.
                    if (enemyBehaviorTree != null)
                    {
                        enemyBehaviorTree.ExternalBehavior.SetVariableValue("Target", null);
                    }
                    else
                    {
                        Debug.LogError("No Entity Behaviour Tree on Enemy Entity " + enemy.name, enemy);
                    }
                }
            }

            // Once, after every selected player's enemies have forgotten it.
            SelectedPlayerRestuckReposition();
        }
    }
    
    //Move the player a bit after 
    void SelectedPlayerRestuckReposition()
    {
        // Moves each selected alive player's rigidbody along its transform's right vector by the
        // slider distance, for example 5 units to its right at the default setting.
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                MovementBase playerReference = players[i].EntityMovement;
                float shift = SliderRestuckRepositionDistance.value;
                // Writes Rigidbody.position directly, so the shift is a teleport rather than a
                // push through the physics step.
                playerReference.Rigidbody.position += (Vector2)playerReference.Rigidbody.transform.right * shift;
            }
        }
    }

    void SelectedPlayerRemovePassiveAbilities()
    {
        // Clears every passive ability through each player's PassiveAbilityController.
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PassiveAbilityController.RemoveAllAbilities();
            }
        }
    }
    
    /// <summary>
    /// Public and independent of the toggles: flips the invulnerability override of every active
    /// player that is neither Dead nor Down. Each player is flipped on its own, so players that
    /// differ before the call still differ after it.
    /// </summary>
    public void ToggleInvulnerableForAllPlayers()
    {
        List<PlayerInterface> players = GetAllPlayers(new List<PlayerData.PlayerState> {PlayerData.PlayerState.Dead, PlayerData.PlayerState.Down });
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerEntity.IsInvulnerableOverride = !players[i].PlayerEntity.IsInvulnerableOverride;
            }
        }
    }
    
    /// <summary>
    /// Sets the override rather than flipping it, so every selected alive player ends in the same
    /// state.
    /// </summary>
    void SelectedPlayerInvulnerable(bool invulnerable)
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerEntity.IsInvulnerableOverride = invulnerable;

            }
        }
    }
    
    /// <summary>
    /// Passes the flag to each selected alive player's InputController, turning ship rotation
    /// toward the aim direction on or off.
    /// </summary>
    void SelectedPlayerMovementRotation(bool doRotateToAim )
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].InputController.SetRotateShipToAimingDirection(doRotateToAim);
            }
        }
    }
    
    /// <summary>
    /// Parameterless wrappers like this one let onClick take the calls as listeners.
    /// </summary>
    void SelectedPlayerMovementRotationTrue()
    {
        SelectedPlayerMovementRotation(true);
    }
    void SelectedPlayerMovementRotationFalse()
    {
        SelectedPlayerMovementRotation(false);
    }
    
    void SelectedPlayerInvulnerableTrue()
    {
        SelectedPlayerInvulnerable(true);
    }
    void SelectedPlayerInvulnerableFalse()
    {
        SelectedPlayerInvulnerable(false);
    }
    
    void SelectedPlayerHiddenTrue()
    {
        SelectedPlayerHidden(true);
    }
    void SelectedPlayerHiddenFalse()
    {
        SelectedPlayerHidden(false);
    }
    
    
    /// <summary>
    /// Sets the hidden override on each selected alive player's entity.
    /// </summary>
    void SelectedPlayerHidden(bool hidden)
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerEntity.IsHiddenOverride = hidden;

            }
        }
    }
    
    /// <summary>
    /// Kill goes through the manager by player ID, and the manager is rechecked for each player.
    /// </summary>
    void SelectedPlayerKill()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (PlayerReferenceManager.RawInstance != null)
                    PlayerReferenceManager.Instance.ForceKillPlayer(players[i].PlayerID);
                else
                    Debug.LogWarning("PRM.RawInstance is null");
            }
        }
    }

    
    void SelectedPlayerBreakShield()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerEntity.BreakShield(true);
            }
        }
    }

    /// <summary>
    /// The slider's top position means all types; any lower position is cast to AmmoType and
    /// refills only that type.
    /// </summary>
    void SelectedPlayerRefillAllAmmoToFull()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (AmmoTypeSlider.value == AmmoTypeSlider.maxValue)
                {
                    //all
                    players[i].PlayerEntity.SetAllAmmoTypesToExtreme(true);
                }
                else
                {
                    players[i].PlayerEntity.SetAmmoToExtreme(true, (AmmoType)Mathf.RoundToInt(AmmoTypeSlider.value));
                }
            }
        }
    }
    
    /// <summary>
    /// Mirrors the refill with false, draining the chosen type or all types.
    /// </summary>
    void SelectedPlayerEmptyAllAmmo()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (AmmoTypeSlider.value == AmmoTypeSlider.maxValue)
                {
                    //all
                    players[i].PlayerEntity.SetAllAmmoTypesToExtreme(false);
                }
                else
                {
                    players[i].PlayerEntity.SetAmmoToExtreme(false, (AmmoType)Mathf.RoundToInt(AmmoTypeSlider.value));
                }
            }
        }
    }

    void SelectedPlayerFullyHeal()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerEntity.SetHealthToMaximum();
            }
        }
    }
    
    void SelectedPlayerFullShield()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerEntity.SetShieldToMaximum();
            }
        }
    }

    /// <summary>
    /// Uses the alive filter, so Down players pass and are revived through the manager, while Dead
    /// players are left out.
    /// </summary>
    void SelectedPlayerRevive()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (PlayerReferenceManager.RawInstance != null)
                    PlayerReferenceManager.Instance.ForceRevivePlayer(players[i].PlayerID);
                else
                    Debug.LogWarning("PRM.RawInstance is null");
            }
        }
    }
    
    /// <summary>
    /// Respawn needs CameraManager for a position and considers only toggled players that are
    /// neither Alive nor Down.
    /// </summary>
    void SelectedPlayerRespawn()
    {
        if (CameraManager.Instance != null)
        {
            List<PlayerInterface> players = GetSelectedDeadPlayers();
            if (players != null)
            {
                for (int i = 0; i < players.Count; i++)
                {
                    // Each player is spawned one unit to the right of the camera's player
                    // position.
                    if (PlayerReferenceManager.RawInstance != null)
                        PlayerReferenceManager.Instance.SpawnPlayerEntity(players[i].PlayerID, CameraManager.Instance.PlayerPosition + Vector3.right, false);
                    else
                        Debug.LogWarning("PRM.RawInstance is null");
                }
            }
        }
    }
    
    /// <summary>
    /// Calls Die on the entity directly, whereas the kill button goes through the manager's
    /// ForceKillPlayer.
    /// </summary>
    void SelectedPlayerFullyDamage()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                players[i].PlayerEntity.Die();
            }
        }
    }

    /// <summary>
    /// Asks the manager to save each selected alive player's entity by ID; SelectedPlayerLoadEntity
    /// is its counterpart.
    /// </summary>
    void SelectedPlayerSaveEntity()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (PlayerReferenceManager.RawInstance != null)
                    PlayerReferenceManager.Instance.SavePlayerEntity(players[i].PlayerID);
                else
                    Debug.LogWarning("PRM.RawInstance is null");
            }
        }
    }

    void SelectedPlayerLoadEntity()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (PlayerReferenceManager.RawInstance != null)
                    PlayerReferenceManager.Instance.LoadPlayerEntity(players[i].PlayerID);
                else
                    Debug.LogWarning("PRM.RawInstance is null");
            }
        }
    }

    /// <summary>
    /// Writes the death count on the manager's player data, looked up again by ID.
    /// </summary>
    void SelectedPlayerResetDeathCount()
    {
        List<PlayerInterface> players = GetSelectedAlivePlayers();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (PlayerReferenceManager.RawInstance != null)
                    PlayerReferenceManager.Instance.GetPlayer(players[i].PlayerID).SessionData.DeathCount = 0;
                else
                    Debug.LogWarning("PRM.RawInstance is null");
            }
        }
    }

    /// <summary>
    /// Only logs a message and does nothing else.
    /// </summary>
    void OpenShipPickingScreen()
    {
        Debug.Log("Ship Picking no longer available from game");
    }
}
