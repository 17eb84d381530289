/*
 * Keeps the roster of local players for a run and drives each player's life cycle: input binding,
 * ship spawning, per-player HUD, downed, revived and dead handling, and the controller-disconnect
 * pause. Player records live in a map keyed by player ID, while a separate list of IDs fixes join
 * order, which is the index used for spawn positions and the list-index accessors. A lazily
 * created single instance survives scene loads, subscribes once to progression, run-end and input
 * events, and in Start also subscribes to game-state changes, where it loads and saves the shared
 * credits, kill and progress managers. Health loss runs from the entity's death event through
 * down, revive or death handling, which update the UI and fire the public events.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Belvaren;
using Belvaren.Data;
using Belvaren.UI;
using Belvaren.Systems;
using Belvaren.Data.Revival;
using UnityEngine;
using UnityEngine.Serialization;

public class PlayerReferenceManager : MonoBehaviour {
	/// <summary>
	/// Name passed to Resources.Load when no instance exists in any loaded scene, so a prefab under
	/// this name must carry this component.
	/// </summary>
	public static string ResourcePath = "PlayerReferenceManager";

	#region Singleton
	private static PlayerReferenceManager _instance;
	public static PlayerReferenceManager RawInstance {get { return _instance; }}
	/// <summary>
	/// Lazy accessor: it first searches loaded objects, then instantiates the prefab at
	/// ResourcePath. CustomAwake is guarded by _didAwake, so calling it here as well as from Awake
	/// subscribes listeners only once. Use RawInstance to test for an instance without creating
	/// one.
	/// </summary>
	public static PlayerReferenceManager Instance {
		get {
			if (_instance == null) { 
				_instance = FindObjectOfType<PlayerReferenceManager>(); 
				
				if (_instance == null)
				{
					_instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<PlayerReferenceManager>();
					_instance.CustomAwake();
				}
			}

			if (_instance == null)
			{
				Debug.LogWarning("Instance is null");
			}

			return _instance;
		}
	}
	#endregion
	
	#region Public Fields
	public PlayerInterface PlayerEntityPrefab;
	public SharedPlayerKeyManager SharedPlayerKeyManager;
	public SharedPlayerWeaponComponentManager SharedPlayerWeaponComponentManager;
	/// <summary>
	/// Both flags collect events for the galaxy in progress and are cleared by
	/// TriggerGameplayGalaxyFinished.
	/// </summary>
	public bool DidDashInCurrentGalaxy = false;
	public bool DidGetDamageInCurrentGalaxy = false;
	public SharedPlayerCreditsManager SharedPlayerCreditsManager = new SharedPlayerCreditsManager ();
	public SharedPlayerKillManager SharedPlayerKillManager = new SharedPlayerKillManager ();
	public SharedPlayerProgressManager SharedPlayerProgressManager = new SharedPlayerProgressManager();

	/// <summary>
	/// Counts per string id rather than a set, so the same id can be added by several sources and
	/// is only treated as present while its count is above zero.
	/// </summary>
	public Dictionary<string, int> RunGlobalStrings = new Dictionary<string, int>();

	#region Debug
	[HeaderAttribute("DEBUG")] public string TEST_ID = "WC_Shotgun";
	#endregion

	#endregion

	#region Private Fields
	private bool _didAwake = false;

	/// <summary>
	/// Player records keyed by PlayerID. Every id in _activePlayers is expected to have an entry
	/// here, because AddPlayer adds to both, KickPlayer removes from both and RemovePlayers clears
	/// both; the loops below index the map without checking.
	/// </summary>
	private Dictionary<int, PlayerData> _playerDataMap = new Dictionary<int, PlayerData>();
	/// <summary>
	/// Join order of player IDs. Positions in this list, not the IDs, are the indices used by
	/// spawning, KickPlayer and GetActivePlayerDataAtIndex.
	/// </summary>
	private List<int> _activePlayers = new List<int>();
	
	/// <summary>
	/// Cached on the first disconnect and reused by the reconnect path, which assumes it was set
	/// before OnJoystickConnect was subscribed.
	/// </summary>
	private GameStateControllerDisconnected _disconnectedGameState;
	
	/// <summary>
	/// Set when a controller drops while travelling or in a state other than playing or lobby, so
	/// that switching to the disconnected state is put off until a later state change or the end of
	/// travel.
	/// </summary>
	private bool _isJoystickCheckRequired;
	/// <summary>
	/// Ensures the playing state's substate listener is added only once, however often the
	/// disconnect listener sees a transition into playing.
	/// </summary>
	private bool _didSubscribeOnPlaying = false;
	#endregion

	#region Events
	public SafeEvent<PlayerData, PlayerData.PlayerState, PlayerData.PlayerState> OnPlayerStateChange = new SafeEvent<PlayerData, PlayerData.PlayerState, PlayerData.PlayerState>();
	
	public SafeEvent<PlayerData> OnPlayerDowned = new SafeEvent<PlayerData>();
	public SafeEvent<PlayerData> OnPlayerDied = new SafeEvent<PlayerData>();
	
	/// <summary>
	/// Revived players,Rrvived Player
	/// </summary>
	public SafeEvent<List<PlayerData>,PlayerData> OnPlayerEntityRevived = new SafeEvent<List<PlayerData>,PlayerData>();
	public SafeEvent OnAllPlayersDied = new SafeEvent();
	
	public SafeEvent<PlayerData> OnPlayerDisconnect = new SafeEvent<PlayerData>();
	public SafeEvent<PlayerData> OnPlayerReconnect = new SafeEvent<PlayerData>();
	
	public SafeEvent<PlayerData> OnPlayerEntitySpawned = new SafeEvent<PlayerData>();
	
	public SafeEvent<string> OnUpdateSeenDialogIDTunnelEvent = new SafeEvent<string>();
	public SafeEvent<AbstractMachineState, AbstractMachineState> OnGameStateChangedTunnelEvent = new SafeEvent<AbstractMachineState, AbstractMachineState>();

	public SafeEvent OnTravelToPositionDone = new SafeEvent();
	
	public SafeEvent OnGalaxyPassWithoutDashing = new SafeEvent();
	public SafeEvent OnGalaxyPassWithoutDamage = new SafeEvent();

	#endregion
	
	#region Debug
	[ContextMenu("Debug Print Global Strings")]
    public void DebugPrintGlobalStrings()
	{
		foreach (var entry in RunGlobalStrings)
		{
			Debug.Log(entry.Key+" => "+entry.Value);
		}
	}
	#endregion

	#region Global Strings
	/// <summary>
	/// Returns true only for a positive count: an id added twice and removed once has count 1 and
	/// is present, while one added once and removed once stays in the dictionary with count 0 and
	/// is absent.
	/// </summary>
	public bool HasGlobalString(string id)
	{
		int amount = 0;
		if (RunGlobalStrings.TryGetValue(id, out amount))
		{
			return amount > 0;
		}

		return false;
	}
	
	/// <summary>
	/// add increments the count or creates it at 1; removal decrements an existing count without
	/// deleting the key and only logs for an unknown id, so the dictionary never loses entries
	/// here.
	/// </summary>
	public void ApplyGlobalString(string s, bool add)
	{
		if (add)
        {
            if (RunGlobalStrings.ContainsKey(s))
            {
                RunGlobalStrings[s] += 1;
            }
            else
            {
                RunGlobalStrings.Add(s, 1);
            }
        }
        else
        {
            if (RunGlobalStrings.ContainsKey(s))
            {
                RunGlobalStrings[s] -= 1;
            }
            else
            {
                Debug.LogError("Removing string not present \""+s+"\"");
            }
        }
	}
	
	public void ApplyGlobalStrings(List<string> newStrings, bool add) {
        for (int i=0; i<newStrings.Count; i++) {
            ApplyGlobalString(newStrings[i], add);
        }
    }
	#endregion
	
	#region Methods to manage runtime "no dash or damage galaxy passes" statistics
	public void UpdatePlayerDashed()
	{
		DidDashInCurrentGalaxy = true;
	}
	
	
	/// <summary>
	/// Each flag is reset only when it was set, and the matching event fires only when it was not,
	/// so both flags are false after every call. For example, a galaxy with a dash but no damage
	/// raises only OnGalaxyPassWithoutDamage.
	/// </summary>
	public void TriggerGameplayGalaxyFinished()
	{
		if (!DidDashInCurrentGalaxy)
		{
			OnGalaxyPassWithoutDashing.Invoke();
		}
		else
		{
			DidDashInCurrentGalaxy = false;
		}

		if (!DidGetDamageInCurrentGalaxy)
		{
			OnGalaxyPassWithoutDamage.Invoke();
		}
		else
		{
			DidGetDamageInCurrentGalaxy = false;
		}
	}

	public void UpdatePlayerDamaged()
	{
		DidGetDamageInCurrentGalaxy = true;
	}
	#endregion

	/// <summary>
	/// Both arguments are ignored; the galaxy counts as fully cleared when no entity tagged "Enemy"
	/// is registered in any sector at the time the event fires.
	/// </summary>
	void OnGalaxyFinishListener(string biomeID, int count)
	{
		int enemies = SectorRegistrationRuntimeManager.Instance.GetCountOfEntitiesWithTagInAllSectors("Enemy");
		GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData.ClearedAllSectors = enemies == 0;
	}
	
	#region Get-Set
	public int ActivePlayerCount {get {return _activePlayers.Count;}}

	/// <summary>
	/// Scans all active players on every read; downed and dead players are not counted.
	/// </summary>
	public int AlivePlayerCount {
		get {
			int result = 0;
			for (int i = 0; i < _activePlayers.Count; ++i) {
				if (_playerDataMap[_activePlayers[i]].SessionData.State == PlayerData.PlayerState.Alive)  {
					result++;
				}
			}

			return result;
		}
	}

	public bool IsAnyPlayerAlive {get {return AlivePlayerCount > 0;}}

	public bool IsAnyPlayerDowned {
		get {
				for (int i = 0; i < _activePlayers.Count; ++i) {
					if (_playerDataMap[_activePlayers[i]].SessionData.State == PlayerData.PlayerState.Down)  {
						return true;
					}
				}

				return false;
		}
	}
	#endregion
	
	#region MonoBehaviour
	/// <summary>
	/// Awake and the lazy Instance getter both route here; the _didAwake guard keeps subscriptions
	/// from being added twice.
	/// </summary>
	private void Awake() {
		CustomAwake();
	}


    /// <summary>
    /// The game-state subscription and the initial load of the three shared managers both depend on
    /// GameLogic already existing; without it only an error is logged and neither happens.
    /// </summary>
    void Start() {
		if (GameLogic.RawInstance)
		{
			GameLogic.Instance.OnStateChanged.AddListener(GameStateChangeListenerPersistent);
			
			this.SharedPlayerCreditsManager.Load();
			this.SharedPlayerKillManager.Load();
			this.SharedPlayerProgressManager.Load();
		}
		else
		{
			Debug.LogError("PRM.Start() - GameLogic.RawInstance==null");
		}
	}

	private void CustomAwake() {
		if (_didAwake)
		{
			return;
		}

		_didAwake = true;

		// Listeners are added to account-level and static events and never removed here, which
		// relies on this object living for the whole session through DontDestroyOnLoad below.
		AccountReferenceManager.Instance.GlobalProgressionManager.OnWeaponPartResearched.AddListener(OnWeaponPartResearchedListener);

		AccountReferenceManager.Instance.GlobalProgressionManager.OnUpdateSeenDialogID.AddListener(OnUpdateSeenDialogIDListener);

		AccountReferenceManager.Instance.GlobalProgressionManager.OnGalaxyFinish.AddListener(OnGalaxyFinishListener);

		RunManager.OnRunEnded.AddListener(OnRunEnded);

		InputManager.OnPlayerInputDisconnect.AddListener(OnJoystickDisconnect);

		DontDestroyOnLoad(gameObject);
	}
	#endregion

	void OnUpdateSeenDialogIDListener(string id)
	{
		OnUpdateSeenDialogIDTunnelEvent.Invoke(id);
	}

	/// <summary>
	/// Updates durability status for the researched part first, then refreshes any in-world items
	/// showing that part, so their display can reflect the new status.
	/// </summary>
	void OnWeaponPartResearchedListener(string id, bool isResearch)
	{
		this.SharedPlayerWeaponComponentManager.UpdateInfiniteDurabilityStatus(id);
		
		ResearchRefreshItems(id);
	}
	
	[ContextMenu("Test Research Refresh Items")]
	void TestResearchRefreshItems()
	{
		ResearchRefreshItems(TEST_ID);
	}

	/// <summary>
	/// Works only in a gameplay scene with a discovery tracker, and only on the sector of the cell
	/// the player currently occupies. For each registration tag flagged for research refresh, every
	/// registered entity carrying an EquipWeaponComponentEffect whose WeaponPartID equals id
	/// redraws its display.
	/// </summary>
	void ResearchRefreshItems(string id)
	{
		if (SceneDataManager.Instance.IsGameplayScene() && GalaxyHexCellDiscoveryTracker.Instance != null)
		{
			var sectorID = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell().MySector.ID;
			
			for (var i = 0; i < RegistrationTagDataManager.Instance.TagDataList.Count; i++)
			{
				var tag = RegistrationTagDataManager.Instance.TagDataList[i];

				if (!tag.IsUsedInItemResearchRefresh)
				{
					continue;
				}
				
				var arr = SectorRegistrationRuntimeManager.Instance.GetRegisteredEntities(sectorID, tag.TagID);
				
				if (arr != null)
				{
					foreach (var e in arr)
					{
						var rw = e.GetComponent<EquipWeaponComponentEffect>();

						if (rw != null && rw.WeaponPartID.Equals(id))
						{
							rw.UpdateDisplay();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// On any result other than Win, the credits manager's loss routine runs with a factor of 1.0
	/// before saving; weapon components are cleared for every result, then all three shared
	/// managers are saved.
	/// </summary>
	void OnRunEnded(RunManager.RunResult obj) {
		if (obj != RunManager.RunResult.Win)
		{
			Instance.SharedPlayerCreditsManager.LoseCreditsLostAmount(1.0f);
		}
		
		this.SharedPlayerWeaponComponentManager.Clear();
		
		this.SharedPlayerCreditsManager.Save();
		this.SharedPlayerKillManager.Save();
		this.SharedPlayerProgressManager.Save();
	}
	
	
	#region Public Methods
	/// <summary>
	/// Iterates in join order and passes every active record, including those with no spawned
	/// entity.
	/// </summary>
	public void ForeachActivePlayer(Action<PlayerData> action) {
		for (int i = 0; i < _activePlayers.Count; ++i) {
			action(_playerDataMap[_activePlayers[i]]);
		}
	}
	
	public int GetActivePlayerCount() {
		return _activePlayers.Count;
	}
	
	/// <summary>
	/// index is a position in the join-order list, not a PlayerID; the two differ once a player has
	/// been kicked and ids have gaps.
	/// </summary>
	public PlayerData GetActivePlayerDataAtIndex(int index) {
		return _playerDataMap[_activePlayers[index]];
	}
	
	/// <summary>
	/// Players whose Interface is null are skipped with a warning that reports their list position,
	/// so callers can dereference the interface inside action.
	/// </summary>
	public void ForeachActivePlayerInterface(Action<PlayerData> action) {
		for (int i = 0; i < _activePlayers.Count; ++i) {
			var playerData = _playerDataMap[_activePlayers[i]];
			if (playerData.SessionData.Interface != null)
			{			
				action(playerData);
			}
			else
			{
				Debug.LogWarning("Player interface is null at index "+i, this.gameObject);
			}
		}
	}

	public void SetInvulnerabilityOverrideToAllPlayers(bool value) {
		ForeachActivePlayerInterface(pd => pd.SessionData.Interface.PlayerEntity.IsInvulnerableOverride = value);
	}

	public void SetAllPlayerGraphics(bool value)
	{
		Instance.ForeachActivePlayerInterface(pd => {
			pd.SessionData.WidgetUIManager.MainCanvas.enabled = value;
			pd.SessionData.Interface.ReticleManager.SetShowingReticles(value);
			pd.SessionData.Interface.PlayerRepresentationController.RepresentationParent.gameObject.SetActive(value);
		});
	}
	
    /// <summary>
    /// Returns null for an unknown id instead of throwing, unlike most lookups in this class, which
    /// use the map indexer.
    /// </summary>
    public PlayerData GetPlayer(int playerId) {
        PlayerData result = null;
        if (_playerDataMap.TryGetValue(playerId, out result) == false) {
        }
        return result;
    }
	
	/// <summary>
	/// i is a join-order index. Input is unbound and the entity and UI destroyed before both
	/// collections are updated; the freed id becomes available to _nextPlayerId for the next
	/// AddPlayer.
	/// </summary>
	public void KickPlayer(int i) {
		var data = _playerDataMap[_activePlayers[i]];
		InputManager.UnbindPlayer(data.PlayerID);
		DestroyPlayerEntity(data.PlayerID, DestroyPlayerEntityReasonType.KickPlayer);
		data.SessionData.Timer.StopTimer(this);
		_activePlayers.RemoveAt(i);
		_playerDataMap.Remove(data.PlayerID);
	}
	
	public bool IsJoystickCheckRequired {get {return _isJoystickCheckRequired;}}
	
    /// <summary>
    /// Marks the player's input as lost and raises OnPlayerDisconnect. Outside the disconnected
    /// state it subscribes the state-change and joystick-connect listeners, then either switches to
    /// the disconnected state at once or, while travelling or pre-travelling in playing or lobby or
    /// in any other state, sets _isJoystickCheckRequired to defer it. Inside that state it only
    /// refreshes the display.
    /// </summary>
    private void OnJoystickDisconnect(int playerId) {
        Debug.LogError("OnJoystickDisconnect " + playerId);

        PlayerData player = _playerDataMap[playerId];
        if (player != null) {
            player.IsPlayerInputConnected = false;
            OnPlayerDisconnect.Invoke(player);
            AbstractMachineState state = GameLogic.Instance.CurrentState;
            if (_disconnectedGameState == null) {
                _disconnectedGameState = GameLogic.Instance.GetState<GameStateControllerDisconnected>();
            }
            if (state != _disconnectedGameState) {
                GameLogic.Instance.OnStateChanged.AddListener(ControllerDisconnectStateChangeListener);
                InputManager.OnJoystickConnected.AddListener(OnJoystickConnect);

				// Switches immediately only in playing or lobby when neither state is in its
				// travelling or pre-travel substate; for example, a drop during the pre-travel
				// lobby substate is deferred.
				if (state is GameStatePlaying && !(((GameStatePlaying) state).CurrentState is TravellingPlayingSubstate ||
				    ((GameStatePlaying) state).CurrentState is PreTravelPlayingSubstate)
				    || state is GameStateLobby && !(((GameStateLobby) state).CurrentState is TravellingLobbySubstate ||
				                                    ((GameStateLobby) state).CurrentState is PreTravelLobbySubstate))
				{
					GameLogic.Instance.ChangeState<GameStateControllerDisconnected>(); 
				}
				else
				{
					_isJoystickCheckRequired = true;
				}
            }
            else {
                _disconnectedGameState.RefreshStates();
            }
        }
        else Debug.LogError("OnJoystickDisconnect - player data is null");
    }

    /// <summary>
    /// A device whose number matches a disconnected player's bound gamepad reconnects that player.
    /// Otherwise the device is bound to the first disconnected player in join order that the loop
    /// reached, and no reconnect is run for it here.
    /// </summary>
    private void OnJoystickConnect(int joystickNumber) {
        bool gamepadReconnected = false;
        int nextFreeInputIndex = -1;
        for (int i = 0; i < _activePlayers.Count; ++i) {
            PlayerData playerData = _playerDataMap[_activePlayers[i]];
            int inputIndex = InputManager.GetPlayerGamepadNumber(playerData.PlayerID);
            if (playerData.IsPlayerInputConnected == false && inputIndex == joystickNumber) {
                gamepadReconnected = true;
                OnJoystickReconnect(playerData.PlayerID);
                break;
            }
            if (nextFreeInputIndex == -1 && playerData.IsPlayerInputConnected == false) {
                nextFreeInputIndex = i;
            }
        }

        if (gamepadReconnected == false && nextFreeInputIndex != -1){
			PlayerData player = _playerDataMap[_activePlayers[nextFreeInputIndex]];
			Debug.LogError("Unknown joystick "+joystickNumber+" will be bound to the first disconnected player"+player.PlayerID);
			InputManager.UnbindPlayer(player.PlayerID);
            InputManager.BindPlayerToDevice(player.PlayerID, joystickNumber);
        }
    }
    
    /// <summary>
    /// True as soon as one active player has its input flagged as disconnected; an empty roster
    /// gives false.
    /// </summary>
    public bool AreSomeInputsMissing{
    	get {
    		bool result = false;
    		for (int i = 0; i < _activePlayers.Count; ++i) {
	            PlayerData playerData = _playerDataMap[_activePlayers[i]];
	            if (playerData.IsPlayerInputConnected == false) {
	                result = true;
	                break;
	            }
	        }
	        return result;
    	}

    }

    /// <summary>
    /// Only when every player is connected again does it stop listening for joysticks and return
    /// the disconnected state to its previous state; otherwise that state is refreshed to show the
    /// remaining missing inputs.
    /// </summary>
    private void OnJoystickReconnect(int playerId) {
        PlayerData player = _playerDataMap[playerId];
        player.IsPlayerInputConnected = true;
        OnPlayerReconnect.Invoke(player);

        if (AreSomeInputsMissing == false) {
			InputManager.OnJoystickConnected.RemoveListener(OnJoystickConnect);
            _disconnectedGameState.BackToLastState();
        }
        else {
            _disconnectedGameState.RefreshStates();
        }
    }


    /// <summary>
    /// Resolves a deferred check when a travelling substate to another galaxy ends. The flag is
    /// cleared whether or not anyone is still disconnected, and the disconnected state is entered
    /// only if someone is.
    /// </summary>
    void OnPlayingSubstateChangedListener(BaseGameSubstate oldSubstate, BaseGameSubstate newSubstate) {
		if (oldSubstate is TravellingPlayingSubstate) {
			TravellingPlayingSubstate substate = oldSubstate as TravellingPlayingSubstate;
			
			if (substate.IsTravellingToOtherGalaxy) {
		        if (_isJoystickCheckRequired) {
		            bool wasAnyDisconnected = false;
		            for (int i = 0; i < _activePlayers.Count; ++i) {
		                if (_playerDataMap[_activePlayers[i]].IsPlayerInputConnected == false) {
		                    wasAnyDisconnected = true;
		                    break;
		                }
		            }
		            _isJoystickCheckRequired = false;
		            if (wasAnyDisconnected) {
		                GameLogic.Instance.ChangeState<GameStateControllerDisconnected>();
		            }
		        }
		    }
		}
	}

    /// <summary>
    /// Subscribed only while a disconnect is being handled. It attaches the playing substate
    /// listener once, ignores a transition from the disconnected state into a dialog, and for any
    /// other target except the disconnected state either resolves a pending check or, with none
    /// pending, unsubscribes itself.
    /// </summary>
    void ControllerDisconnectStateChangeListener(AbstractMachineState lastState, AbstractMachineState nextState) {
		if (_didSubscribeOnPlaying == false && nextState is GameStatePlaying) {
			GameStatePlaying gps = nextState as GameStatePlaying;
			gps.OnSubstateChanged.AddListener(OnPlayingSubstateChangedListener);
			_didSubscribeOnPlaying = true;
		}
		
		bool wasAnyDisconnected = false;
		for (int i = 0; i < _activePlayers.Count; ++i) {
			if (_playerDataMap[_activePlayers[i]].IsPlayerInputConnected == false) {
				wasAnyDisconnected = true;
				break;
			}
		}
		
		
		if (lastState is GameStateControllerDisconnected && nextState is GameStateDialog) {
			Debug.LogError("Going from disconnect to dialog state, return");
			return;
		}
		
        if (nextState is GameStateControllerDisconnected == false) {
            if (_isJoystickCheckRequired) {
				// Same playable-state test as in OnJoystickDisconnect: a pending check is consumed
				// only on entering playing or lobby outside travel and pre-travel; other targets
				// leave the flag set for a later transition.
				if (nextState is GameStatePlaying && !(((GameStatePlaying) nextState).CurrentState is TravellingPlayingSubstate ||
				                                       ((GameStatePlaying) nextState).CurrentState is PreTravelPlayingSubstate)
				    || nextState is GameStateLobby && !(((GameStateLobby) nextState).CurrentState is TravellingLobbySubstate ||
				                                        ((GameStateLobby) nextState).CurrentState is PreTravelLobbySubstate))
				{
					_isJoystickCheckRequired = false;
					if (wasAnyDisconnected)
					{
						GameLogic.Instance.ChangeState<GameStateControllerDisconnected>(); 
					}
				}
            }
            else {
                // No check is pending, so the disconnect episode is over for this listener; the
                // joystick listener is removed only if some input is still marked missing.
                GameLogic.Instance.OnStateChanged.RemoveListener(ControllerDisconnectStateChangeListener);

                if (wasAnyDisconnected) {
					InputManager.OnJoystickConnected.RemoveListener(OnJoystickConnect);
                }
            }
        }
        else {
            Debug.LogError("Already going to disconected state");
        }
    }

    /// <summary>
    /// Stays subscribed from Start onward. It reloads the shared managers when arriving in the
    /// lobby from loading, updates the skip count after a gameplay load, saves when a dialog leads
    /// to loading the menu or lobby from gameplay, and always forwards the transition last.
    /// </summary>
    private void GameStateChangeListenerPersistent(AbstractMachineState lastState, AbstractMachineState nextState) {
		if (GameStateLoading.CameFromOrIsLoading(lastState) && nextState is GameStateLobby) {
			this.SharedPlayerCreditsManager.Load();
			this.SharedPlayerKillManager.Load();
			this.SharedPlayerProgressManager.Load();   
		}

		if (lastState is GameStateLoading && SceneDataManager.Instance.IsGameplayScene())
		{
			//Update skip count
			List<GalaxyProgressData> progressList = GalaxyProgressRuntimeManager.Instance.GalaxyProgressData;
			// Needs at least two progress entries to compare the previous and the current biome.
			// With biome indices 1 then 3, the test 1 < 3 - 1 holds and the skip count rises; 1
			// then 2 gives 1 < 1, which is false.
			if (progressList.Count > 1) {
				string lastBiomeID = progressList[progressList.Count - 2].BiomeID;
				string currentBiomeID = progressList[progressList.Count - 1].BiomeID;
				int lastBiomeIndex = GalaxyProgressDataManager.Instance.GetBiomeIndexFromID(lastBiomeID);
				int currentBiomeIndex = GalaxyProgressDataManager.Instance.GetBiomeIndexFromID(currentBiomeID);

				if (lastBiomeIndex < currentBiomeIndex - 1) {
					this.SharedPlayerProgressManager.CurrentSkipCount++;
				}
			}
		}

		if (lastState is GameStateDialog && nextState is GameStateLoading) {
			GameStateLoading loadingState = GameLogic.Instance.GetState<GameStateLoading>();
			if (SceneDataManager.Instance.IsGameplayScene()) {
				if (loadingState.NewGameStateType == typeof(GameStateMenu) || loadingState.NewGameStateType == typeof(GameStateLobby)) {
					this.SharedPlayerCreditsManager.Save();
					this.SharedPlayerKillManager.Save();
					this.SharedPlayerProgressManager.Save();
				}
			}
		}

		OnGameStateChangedTunnelEvent.Invoke(lastState, nextState);
	}
        
	/// <summary>
	/// Spawn order follows the index in the active list. Moving to gameplay keeps weapon parts but
	/// drops ownership; anything else clears them.
	/// </summary>
	public void SpawnPlayers(IPlayerPositionProvider positionProvider, bool isGameplaySceneNext) {
		// Both branches spawn every active player at the position for its join index out of count.
		// Only gameplay keeps the weapon parts, and the same flag is passed on as
		// useLoadSavedData, so stored saves are applied only when gameplay comes next.
		if (isGameplaySceneNext == false) {
			this.SharedPlayerWeaponComponentManager.Clear();
			int count = _activePlayers.Count;
	        for (int i = 0; i < count; ++i) {
	            Vector3 pos = positionProvider.GetInitialPositionForPlayer(i, count);
	            SpawnPlayerEntity(_activePlayers[i], pos, isGameplaySceneNext);
	        }
	    }
	    else {
	    	this.SharedPlayerWeaponComponentManager.DisownParts();
	    	int count = _activePlayers.Count;
	        for (int i = 0; i < count; ++i) {
	            Vector3 pos = positionProvider.GetInitialPositionForPlayer(i, count);
	            SpawnPlayerEntity(_activePlayers[i], pos, isGameplaySceneNext);
	        }
	    }
    }

	/// <summary>
	/// Returns the smallest non-negative id not in use. Examples: empty gives 0; [1, 2] gives 0;
	/// [0, 1, 3] finds the gap after 1 and gives 2; [0, 1, 2] has no gap and gives the count, 3.
	/// </summary>
	private int _nextPlayerId {
	    get {
	        //collects the first free id
	        int nextId = -1;
	        List<int> sortedIds = new List<int>(_activePlayers);
	        sortedIds.Sort();
	        if (sortedIds.Count == 0 || sortedIds[0] != 0) {
	            return 0;
	        }
	        for (int i = 0; i < sortedIds.Count - 1; ++i) {
	            if (sortedIds[i] + 1 != sortedIds[i + 1]) {
	                nextId = sortedIds[i] + 1;
	                break;
	            }
	        }

	        if (nextId == -1) {
	            nextId = sortedIds.Count;
	        }

	        return nextId;
	    }
	}

    /// <summary>
    /// The id is taken before the new id is added to the list, so it never collides with an active
    /// player. Joystick 0 is treated as the keyboard, and a null or empty pilot id leaves the
    /// record's default avatar in place.
    /// </summary>
    public int AddPlayer(int joystick, string shipDataId = null, int shipSpriteIndex = 0, string pilotDataId=null) {
		Debug.LogFormat("PLAYER ADDED {0} {1} {2}", joystick, shipDataId, shipSpriteIndex);
        //create PlayerData
        PlayerData player = new PlayerData(_nextPlayerId);
        _activePlayers.Add(player.PlayerID);
		player.SessionData.PlayerShipDataID = shipDataId;
		player.SessionData.PlayerShipSpriteIndex = shipSpriteIndex;
		
		if (!string.IsNullOrEmpty(pilotDataId)) {
			player.SessionData.PlayerAvatarDataID = pilotDataId;
		}

		player.SessionData.IsKeyboardPlayer = joystick == 0;
        InputManager.BindPlayerToDevice(player.PlayerID, joystick);
        player.IsPlayerInputConnected = true;

		_playerDataMap.Add(player.PlayerID, player);
		
		return player.PlayerID;
    }
	
	/// <summary>
	/// Returns false and changes nothing when no entity is spawned. DeadBeforeDestroy runs only if
	/// the state is not already Dead, so the delayed despawn after a gameplay death, which sets
	/// Dead first, does not repeat it. With destroyUi false the HUD is unset and kept, and the
	/// widget UI is kept as well.
	/// </summary>
	public bool DestroyPlayerEntity(int playerId, DestroyPlayerEntityReasonType reason, bool destroyUi = true) {
		PlayerData data = _playerDataMap[playerId];
		PlayerInterface playerInterface = data.SessionData.Interface;
		
		if (playerInterface == null)
		{
			return false;
		}

		if (data.SessionData.State != PlayerData.PlayerState.Dead) {
			data.SessionData.State = PlayerData.PlayerState.Dead;
			playerInterface.DeadBeforeDestroy(reason);
		}

		if (data.SessionData.RevivalTimerUI != null && data.SessionData.RevivalTimerUI.gameObject.activeInHierarchy) {
			Utilities.Pool.Instance.Despawn(data.SessionData.RevivalTimerUI.transform);
		}

		if (destroyUi && data.SessionData.UIManager != null) {
			Destroy(data.SessionData.UIManager.transform.parent.gameObject);
		}
		else if (data.SessionData.UIManager != null) {
			data.SessionData.UIManager.Unsetup(data, data.SessionData.Interface.PlayerEntity); //hide UI if it won't be destroyed
		}
		if (destroyUi && data.SessionData.WidgetUIManager != null) {
			Destroy(data.SessionData.WidgetUIManager.transform.gameObject);
		}

		if (playerInterface != null) {
			Destroy(playerInterface.gameObject);
		}
		return true;
	}

	
	/// <summary>
	/// Requesting the current state logs an error and returns without firing OnPlayerStateChange.
	/// Down and Alive only change the representation; Dead also saves the entity when revival on a
	/// new galaxy is enabled, counts an account death and schedules despawn.
	/// </summary>
	private void ChangePlayerState(PlayerData playerData, PlayerData.PlayerState state) {
		PlayerData.PlayerState oldState = playerData.SessionData.State;
		if (oldState == state) {
			Debug.LogError("ChangePlayerState called with the same state = "+state+" on player "+playerData.PlayerID);
			return;
		}
		playerData.SessionData.State = state;
		if (state == PlayerData.PlayerState.Down) {
			playerData.SessionData.Interface.State = PlayerInterface.RepresentationState.Down;
		}
		else if (state == PlayerData.PlayerState.Alive) {
			playerData.SessionData.Interface.State = PlayerInterface.RepresentationState.Alive;
		}
		else if (state == PlayerData.PlayerState.Dead) {
			if (RevivalDataManager.Instance.ReviveOnNewGalaxy) {
				SavePlayerEntity(playerData.PlayerID);
			}
			playerData.SessionData.Interface.State = PlayerInterface.RepresentationState.Down;
			Utilities.Pool.Instance.Spawn(RevivalDataManager.Instance.PlayerDownEffect.transform, playerData.SessionData.Interface.Position, Quaternion.identity, null);
			AccountReferenceManager.Instance.GlobalProgressionManager.Data.DeathCount++;

			playerData.SessionData.Interface.DeadBeforeDestroy(DestroyPlayerEntityReasonType.GameplayDeath);
			// StartCoroutine runs the coroutine up to its first yield at once, so with a
			// transition time of zero or less the entity is destroyed before OnPlayerStateChange
			// fires below.
			StartCoroutine(DespawnPlayerAfter(RevivalDataManager.Instance.PlayerDeadTransitionTime, playerData));
		}
		OnPlayerStateChange.Invoke(playerData, oldState, state);
	}

	/// <summary>
	/// Waits in unscaled real time, so pausing with a zero time scale does not hold back the
	/// despawn.
	/// </summary>
	private System.Collections.IEnumerator DespawnPlayerAfter(float seconds, PlayerData playerData) {
		if (seconds > 0f) {
			yield return new WaitForSecondsRealtime(seconds);
		}
		SetPlayerDead(playerData);
	}

	/// <summary>
	/// State is set directly instead of through ChangePlayerState, so no further state event fires,
	/// and UI is kept (destroyUi false) for reuse by the next spawn.
	/// </summary>
	private void SetPlayerDead(PlayerData playerData) {
		playerData.SessionData.State = PlayerData.PlayerState.Dead;
		DestroyPlayerEntity(playerData.PlayerID, DestroyPlayerEntityReasonType.GameplayDeath, false);
	}

	/// <summary>
	/// Needs both a stored save and a spawned interface; only the missing save is checked and
	/// logged.
	/// </summary>
	public void LoadPlayerEntity(int playerId) {
		PlayerData playerData = _playerDataMap[playerId];
		if (playerData.SessionData.Save != null) {
			playerData.SessionData.Interface.LoadPlayerEntitySave(playerData.SessionData.Save);
		}
		else {
			Debug.LogError("PlayerReferenceManager -- LoadPlayerEntity -- player with id "+playerId+" doesn't have a save stored.");
		}
	}

	public void SavePlayerEntity(int playerId) {
		PlayerData playerData = _playerDataMap[playerId];
		if (playerData.SessionData.Interface != null) {
			playerData.SessionData.Save = playerData.SessionData.Interface.GetPlayerEntitySave();
		}
		else {
			Debug.LogError("PlayerReferenceManager -- LoadPlayerEntity -- player with id "+playerId+" doesn't have an entity spawned.");
		}
	}
	
	/// <summary>
	/// Each save is cleared and then released, so later spawns with useLoadSavedData receive null.
	/// </summary>
	public void ClearSaves() {
		for (int i = 0; i < _activePlayers.Count; ++i) {
			PlayerData.PlayerSessionData data = _playerDataMap[_activePlayers[i]].SessionData;
			if (data.Save != null) {
				data.Save.Clear();
				data.Save = null;
			}
		}
	}

	public void SaveAllPlayers() {
		for (int i = 0; i < _activePlayers.Count; ++i) {
			SavePlayerEntity(_activePlayers[i]);
		}
	}

	/// <summary>
	/// Works on a copy of the stored settings, so the forcing below does not change what is kept.
	/// For a keyboard player, true &amp;= !true leaves AutoShoot and UseCrosshairOnControllers
	/// false; controller players keep their values. The call proceeds only while the active count
	/// exceeds playerId.
	/// </summary>
	public void ApplyPlayerGameplaySettings(int playerId) {
		if (_activePlayers.Count > playerId) {
			PlayerData playerData = _playerDataMap[playerId];
			if (playerData.SessionData.Interface != null) {
				PlayerData.PlayerGameplaySettings gameplaySettings = new PlayerData.PlayerGameplaySettings(playerData.GameplaySettings);
				gameplaySettings.AutoShoot &= !playerData.SessionData.IsKeyboardPlayer;
				gameplaySettings.UseCrosshairOnControllers &= !playerData.SessionData.IsKeyboardPlayer;
				playerData.SessionData.Interface.LoadGameplaySettings(gameplaySettings);
			}
			else {
				Debug.LogError("Attempting to ApplyPlayerGameplaySettings while player (pilot) is not picked - will be applied when player is spawned");
			}
		}
	}

    /// <summary>
    /// Sets Alive directly, without ChangePlayerState, so no state event fires for a spawn. Ship
    /// data, pilot data and post-pilot loading run while IsInSetup is true; settings, the death
    /// listener, UI and the revival listener follow, and OnPlayerEntitySpawned is raised once the
    /// UI is set up.
    /// </summary>
    public PlayerInterface SpawnPlayerEntity(int playerId, Vector3 position, bool useLoadSavedData = false) {
		Debug.Log("Spawn player entity " + playerId + " on " + position.ToString("0.00"));
        PlayerData playerData = _playerDataMap[playerId];
		playerData.SessionData.State = PlayerData.PlayerState.Alive;

        PlayerInterface newPlayer = Instantiate(PlayerEntityPrefab, position, Quaternion.identity);
		newPlayer.gameObject.name = "Player Avatar " + (playerId + 1);
        newPlayer.PlayerID = playerData.PlayerID;
        playerData.SessionData.Interface = newPlayer;

		string shipId = playerData.SessionData.PlayerShipDataID;
		// An empty ship id falls back to the ship manager's default name.
		if (string.IsNullOrEmpty(shipId)) {
			shipId = ShipDataManager.Instance.DEFAULT_SHIP_NAME;
		}
        PlayerEntityData defaultData = ShipDataManager.Instance.GetShipByID(shipId);
        PilotData pilotData = PilotDataManager.Instance.GetAvatarDataByID(playerData.SessionData.PlayerAvatarDataID);
		newPlayer.IsInSetup = true;
		bool isLobbyScene = SceneDataManager.Instance.IsLobbyScene();
        newPlayer.LoadShipData(defaultData, playerData.SessionData.PlayerShipSpriteIndex, useLoadSavedData ? playerData.SessionData.Save : null, isLobbyScene);
		if (pilotData != null) {
			pilotData.ApplyToPlayer(newPlayer);
		}
		newPlayer.PostPilotLoad(defaultData, useLoadSavedData ? playerData.SessionData.Save : null, isLobbyScene);
		newPlayer.IsInSetup = false;

        ApplyPlayerGameplaySettings(playerId);

		// The lambda captures this playerData, so the death listener reaches the right record
		// without an id lookup.
		playerData.SessionData.Interface.DestroyableStatEntity.OnDied.AddListener((t) => PlayerAllHealthLostListener(playerData));
		
		GameObject prefab;
		// HUD prefab is chosen by PlayerID, and only ids 0 to 3 have one.
		switch (playerId) {
			case 0:
				prefab = UIDisplayDataManager.Instance.UIPlayer1Prefab;
				break;
			case 1:
				prefab = UIDisplayDataManager.Instance.UIPlayer2Prefab;
				break;
			case 2:
				prefab = UIDisplayDataManager.Instance.UIPlayer3Prefab;
				break;
			case 3:
				prefab = UIDisplayDataManager.Instance.UIPlayer4Prefab;
				break;
			default:
				prefab = null;
				break;
		}

		// An existing HUD or widget is reused, as happens after a despawn that kept the UI, and is
		// set up again for the new entity below.
		if (playerData.SessionData.UIManager == null) {
			playerData.SessionData.UIManager = Instantiate<GameObject>(prefab).GetComponentInChildren<PlayerUIManager>();
		}
		else {
			Debug.Log("Player UIManager already exists");
		}
		if (playerData.SessionData.WidgetUIManager == null) {
			playerData.SessionData.WidgetUIManager = Instantiate<GameObject>(UIDisplayDataManager.Instance.PlayerWidgetUIPrefab).GetComponentInChildren<PlayerWidgetUIManager>();
		}
		playerData.SessionData.UIManager.Setup(playerData, playerData.SessionData.Interface.PlayerEntity);
		playerData.SessionData.UIManager.SetUIActive(RuntimeGameplaySettings.Instance.ShowGameplayUI);
        playerData.SessionData.WidgetUIManager.Setup(playerData, playerData.SessionData.Interface.PlayerEntity);

		OnPlayerEntitySpawned.Invoke(playerData);

		newPlayer.RevivalInteractable.OnInteractedUpon.AddListener(RevivalInteractedUponListener);

		//Workaround - probably better to apply it to the interface in the beginning
		newPlayer.ObjectTransform.position = position;

		return newPlayer;
    }

	/// <summary>
	/// Converts the interacting interfaces to records by PlayerID before running the revive.
	/// </summary>
	private void RevivalInteractedUponListener(PlayerInterface p1, List<PlayerInterface> players) {
		List<PlayerData> revivingPlayers = new List<PlayerData>(players.Count);
		for (int i = 0; i < players.Count; ++i) {
			revivingPlayers.Add(_playerDataMap[players[i].PlayerID]);
		}		
		// p1 can be null; then there is no player to revive.
		if (p1 != null) HandlePlayerRevive(_playerDataMap[p1.PlayerID], revivingPlayers);
	}
	
	/// <summary>
	/// Clears only the two collections; spawned entities, UI, timers and input bindings are left as
	/// they are.
	/// </summary>
	public void RemovePlayers() {
		_playerDataMap.Clear();
		_activePlayers.Clear();
	}

	/// <summary>
	/// The all-dead path starts as the opposite of LetOnePlayerRevive and is dropped when another
	/// player is Alive. When one-player revive is enabled it starts false, so this path never runs.
	/// Otherwise, with no one else alive, the player is handled with the all-dead flag, every Down
	/// player is killed, and OnAllPlayersDied fires.
	/// </summary>
	private void PlayerAllHealthLostListener(PlayerData playerData) {
		bool allOtherPlayersAreDead = !RevivalDataManager.Instance.LetOnePlayerRevive;
		for (int i = 0; i < _activePlayers.Count; ++i) {
			var p = _playerDataMap[_activePlayers[i]];
			if (p != playerData && p.SessionData.State == PlayerData.PlayerState.Alive) {
				allOtherPlayersAreDead = false;
				break;
			}
		}
		if (allOtherPlayersAreDead == false) {
			HandlePlayerDown(playerData, allOtherPlayersAreDead);
		}
		else{
			HandlePlayerDown(playerData, allOtherPlayersAreDead);
			for (int i = 0; i < _activePlayers.Count; ++i) {
				PlayerData p = _playerDataMap[_activePlayers[i]];
				if (p.SessionData.State == PlayerData.PlayerState.Down) {
					HandlePlayerDead(p);
				}
			}
			OnAllPlayersDied.Invoke();
		}
	}

	/// <summary>
	/// Returns true for an empty roster.
	/// </summary>
	private bool AreAllPlayersDead() {
		for (int i = 0; i < _activePlayers.Count; ++i) {
			if (_playerDataMap[_activePlayers[i]].SessionData.State != PlayerData.PlayerState.Dead) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The argument is used as a PlayerID map key. This is the callback given to the revival timer,
	/// and it raises OnAllPlayersDied once every active player is Dead.
	/// </summary>
	public void ForceKillPlayer(int playerIndex) {
		HandlePlayerDead(_playerDataMap[playerIndex]);
		if (AreAllPlayersDead()) {
			OnAllPlayersDied.Invoke();
		}
	}

	/// <summary>
	/// Only an Alive player can go down. Without revival the player dies at once. With revival,
	/// down starts from the death-count limit, then is replaced by LetOnePlayerRevive when no other
	/// player is Alive. Credits for a 1 / active-count share are dropped as coins in every case and
	/// deducted only when not all players are dead.
	/// </summary>
	private void HandlePlayerDown(PlayerData playerData, bool areAllPlayersDead) {
		if (playerData.SessionData.State != PlayerData.PlayerState.Alive) {
			Debug.LogError("Error: HandlePlayerDown called for not Alive player, but "+playerData.SessionData.State, playerData.SessionData.Interface);
			return;
		}
		if (RevivalDataManager.Instance.UseRevival)
		{
			// True when the limit is unused, set below 1, or not yet reached: with a maximum of 3,
			// death counts 0 to 2 pass and 3 fails.
			bool checkDeathCount = !RevivalDataManager.Instance.UseMaxDeathCount || RevivalDataManager.Instance.MaxDeathCount < 1 || playerData.SessionData.DeathCount < RevivalDataManager.Instance.MaxDeathCount;
			bool down = checkDeathCount;
			// Despite its name, this stays true only when no other player is Alive.
			bool anyAlive = true;
			for (int i = 0; i < _activePlayers.Count; ++i) {
				PlayerData p = _playerDataMap[_activePlayers[i]];
				// if there's one alive, also check if it's our revivee
				if (p != playerData && p.SessionData.State == PlayerData.PlayerState.Alive) {
					anyAlive = false;
					break;
				}
			}

			// if no other player is alive, check the variable that enabled one-player-revive
			if (anyAlive) {
				if (RevivalDataManager.Instance.LetOnePlayerRevive) {
					down = true;
				}
				else {
					down = false;
				}
			}
			
			if (down)
			{
				float revivalTime = 0f;
				if (RevivalDataManager.Instance.LetOnePlayerRevive) {
					revivalTime = RevivalDataManager.Instance.LetOnePlayerReviveTime;
				}
				else if (checkDeathCount) {
					// The per-death-count table is clamped to its last entry: with a length of 3
					// and a death count of 5, index Min(5, 2) = 2 is used.
					revivalTime = RevivalDataManager.Instance.RevivalTimesPerDeathCount[Mathf.Min(playerData.SessionData.DeathCount, RevivalDataManager.Instance.RevivalTimesPerDeathCount.Length - 1)];
				}
				ChangePlayerState(playerData, PlayerData.PlayerState.Down);
				
				if (!RevivalDataManager.Instance.KeepPassiveAbilitiesOnRevival) {
					playerData.SessionData.Interface.PassiveAbilityController.RemoveAllAbilities ();
				}
				
				// The revival timer's expiry calls ForceKillPlayer, turning an unrevived down into
				// a death.
				playerData.SessionData.RevivalTimerUI = RevivalDataManager.Instance.ApplyRevivalChanges(playerData, () => ForceKillPlayer(playerData.PlayerID), revivalTime);
	
				playerData.SessionData.UIManager.Unsetup(playerData, playerData.SessionData.Interface.PlayerEntity);
				playerData.SessionData.WidgetUIManager.Unsetup(playerData, playerData.SessionData.Interface.PlayerEntity);
				playerData.SessionData.UIManager.SetPlayerDeadMarker(false);
				playerData.SessionData.UIManager.SetPlayerDownMarker(true);
				Utilities.Pool.Instance.Spawn(RevivalDataManager.Instance.PlayerDownEffect.transform, playerData.SessionData.Interface.Position, Quaternion.identity, null);
				OnPlayerDowned.Invoke(playerData);
			}
			else
			{
				HandlePlayerDead(playerData);
			}
		}
		else {
			HandlePlayerDead(playerData);
		}

		// With two active players the share passed is 0.5; the coin drop below uses this amount
		// even when credits were not deducted.
		int creditsLost = SharedPlayerCreditsManager.GetCreditsLostAmount(1.0f / ActivePlayerCount);
		
		if (!areAllPlayersDead)
		{
			SharedPlayerCreditsManager.CurrentCredits -= creditsLost;
		}
		
		SharedPlayerCreditsManager.SpawnCoinDrops(playerData.SessionData.Interface.Position, creditsLost, false); 
	}

	/// <summary>
	/// Revives with an empty list of reviving players; the argument is a PlayerID map key.
	/// </summary>
	public void ForceRevivePlayer(int playerIndex) {
		HandlePlayerRevive(_playerDataMap[playerIndex], new List<PlayerData>());
	}

	/// <summary>
	/// Only a Down player is revived. The revival timer is stopped and its UI returned to the pool
	/// before the state becomes Alive, so the timer's callback cannot kill the player afterwards.
	/// </summary>
	private void HandlePlayerRevive(PlayerData playerData, List<PlayerData> revivingPlayers) {
		if (playerData.SessionData.State != PlayerData.PlayerState.Down) {
			Debug.LogError("Error: HandlePlayerRevive called for not Incapacitated player", playerData.SessionData.Interface);
			return;
		}
		playerData.SessionData.Timer.StopTimer(this);
		if (playerData.SessionData.RevivalTimerUI != null && playerData.SessionData.RevivalTimerUI.gameObject.activeInHierarchy) {
			Utilities.Pool.Instance.Despawn(playerData.SessionData.RevivalTimerUI.transform);
		}
		ChangePlayerState(playerData, PlayerData.PlayerState.Alive);
		PlayerInterface[] revivingInterfaces = new PlayerInterface[revivingPlayers.Count];
		for (int i = 0; i < revivingPlayers.Count; ++i) {
			revivingInterfaces[i] = revivingPlayers[i].SessionData.Interface;
		}
		RevivalDataManager.Instance.ApplyRespawnEffect(playerData.SessionData.Interface, revivingInterfaces);
		OnPlayerEntityRevived.Invoke(revivingPlayers, playerData);
		playerData.SessionData.UIManager.Setup(playerData, playerData.SessionData.Interface.PlayerEntity);
		playerData.SessionData.WidgetUIManager.Setup(playerData, playerData.SessionData.Interface.PlayerEntity);
		playerData.SessionData.UIManager.HandleRevived();
		playerData.SessionData.UIManager.SetPlayerDeadMarker(false);
		playerData.SessionData.UIManager.SetPlayerDownMarker(false);
	}

	/// <summary>
	/// Calling it for a Dead player logs and returns. Timer, effect and UI are handled before
	/// ChangePlayerState moves to Dead and schedules the despawn; OnPlayerDied fires after the
	/// state change.
	/// </summary>
	public void HandlePlayerDead(PlayerData playerData) {
		if (playerData.SessionData.State == PlayerData.PlayerState.Dead) {
			Debug.LogError("Error: HandlePlayerDead called for already Dead player", playerData.SessionData.Interface);
			return;
		}
		playerData.SessionData.Timer.StopTimer(this);

		Utilities.Pool.Instance.Spawn(RevivalDataManager.Instance.PlayerDeadEffect.transform, playerData.SessionData.Interface.Position, Quaternion.identity, null);

		playerData.SessionData.UIManager.Unsetup(playerData, playerData.SessionData.Interface.PlayerEntity);
		playerData.SessionData.WidgetUIManager.Unsetup(playerData, playerData.SessionData.Interface.PlayerEntity);
		playerData.SessionData.UIManager.SetPlayerDeadMarker(true);
		playerData.SessionData.UIManager.SetPlayerDownMarker(false);
		ChangePlayerState(playerData, PlayerData.PlayerState.Dead);
		OnPlayerDied.Invoke(playerData);
	}
	
	//Assumes received the absolute player ID (player.PlayerID)
	public void FromPlayerDestroyed(PlayerInterface player) {
		// Only the revival timer is stopped; records of players no longer active are ignored.
		if (_activePlayers.Contains(player.PlayerID)) {
			PlayerData data = _playerDataMap[player.PlayerID];
			if (data.SessionData.Timer != null) {
				data.SessionData.Timer.StopTimer(this);
			}
		}
	}
	
    /// <summary>
    /// Players without a HUD are skipped, so this can run before every player has spawned.
    /// </summary>
    public void SetAllPlayerUIActive(bool value) {
        for (int i = 0; i < _activePlayers.Count; ++i) {
            PlayerData playerData = _playerDataMap[_activePlayers[i]];
            if (playerData.SessionData.UIManager != null) {
                playerData.SessionData.UIManager.SetUIActive(value);
            }
        }
    }
    
    /// <summary>
    /// Runs action on the HUD of each active player that has one, in join order.
    /// </summary>
    public void PlayerUIManagersExecuteAction(Action<PlayerUIManager> action) {
        for (int i = 0; i < _activePlayers.Count; ++i) {
            PlayerData playerData = _playerDataMap[_activePlayers[i]];
            if (playerData.SessionData.UIManager != null) {
                action(playerData.SessionData.UIManager);
            }
        }
    }
    #endregion
}
