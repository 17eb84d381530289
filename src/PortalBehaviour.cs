using System.Collections;
using System.Collections.Generic;
using Belvaren.Systems;
using Belvaren.Systems.TriggerEffect;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A portal that is made up of multiple gameobjects being activated and disabled depending on the state of the portal.
/// </summary>
public class PortalBehaviour : PoolSpawnedMonoBehaviour, IInteractable
{
    // Enums.
    public enum PortalState
    {
        RequireKeys,
        HasKeys,
        SlottingKeys,
        Active,
        ActivePlayersDowned,  // used for making trigger disabled if a player is down
    }

    // Events.
    [System.Serializable] public struct InteractableText { public PortalState State; public InteractableUIPartData PartData; }
    [System.Serializable] public class PortalEvents
    {
        public AbstractTrigger.TriggerEvent OnStartSlottingKeys = new AbstractTrigger.TriggerEvent();
        public AbstractTrigger.TriggerEvent OnTriggerInteractWithoutEnoughKeys = new AbstractTrigger.TriggerEvent();
        public AbstractTrigger.TriggerEvent OnTriggerFocused = new AbstractTrigger.TriggerEvent();
        public AbstractTrigger.TriggerEvent OnTriggerLoseFocus = new AbstractTrigger.TriggerEvent();
        public GalaxyKeyTriggerEvent OnPortalKeyAdded = new GalaxyKeyTriggerEvent();
        public GalaxyTriggerEvent OnPortalActivated = new GalaxyTriggerEvent();
        public GalaxyTriggerEvent OnPortalEnter = new GalaxyTriggerEvent();
    }
    [System.Serializable] public class GalaxyTriggerEvent : UnityEvent<PortalBehaviour> { }
    [System.Serializable] public class GalaxyKeyTriggerEvent : UnityEvent<PortalBehaviour, int> { }

    // Data.
    [System.Serializable] public class StateData
    {
        public PortalState State;
        public InteractableUIPartData UIPartData;
        public InteractableUICustomData UICustomData;
        public bool ShowHeaderInfo;
        public List<AbstractEffect> OnStateEnterEffects = new List<AbstractEffect>();
        public List<GameObject> ActiveObjects = new List<GameObject>();

        /// <summary>
        /// Handles the enter state and disabling of past objects
        /// </summary>
        /// <param name="previousState">The previously active state</param>
        public void EnterState(StateData previousState)
        {
            // Turn off the previous data's active objects.
            if (previousState != null)
            {
                for (int i = 0; i < previousState.ActiveObjects.Count; ++i)
                {
                    // Objects shared by both states are left on, which avoids a
                    // disable-then-enable flicker and repeated OnEnable calls.
                    if (!ActiveObjects.Contains(previousState.ActiveObjects[i]))
                    {
                        previousState.ActiveObjects[i].SetActive(false);
                    }
                }
            }

            // Turn on any activeObjects.
            for (int i = 0; i < ActiveObjects.Count; ++i)
            {
                if (!ActiveObjects[i].activeInHierarchy)
                {
                    ActiveObjects[i].SetActive(true);
                }
            }

            // Activate any OnStateEnterEffects.
            for (int i = 0; i < OnStateEnterEffects.Count; ++i)
            {
                // Effects fire with a null argument because the state change has no triggering
                // object.
                OnStateEnterEffects[i].Trigger(null);
            }
        }
    }

    // Public.
    public PortalEvents Events;
    [Header("InfoDisplay data")] 
    public Sprite Image;
    [Header("Basic")] 
    public int KeyCountRequired;
    private int _slottedKeysCount;
    [Header("Travel Data")] 
    public string NextBiomeID = string.Empty;
    public int NextBiomeSeed = -1;
    public int SortOrder = -1;
    public bool IsEnteringNextGalaxy;
    public bool IsWinState;
    [Header("Animation")] 
    public float KeySlotTime = 3;
    public float PortalActivateAnimationTime = 5.0f;
    [Header("States")]
    public List<StateData> Data = new List<StateData>();
    public int SlottedKeysCount { get { return _slottedKeysCount; } set { _slottedKeysCount = value; } }

    // Private.
    [SerializeField] private PortalState _currentState;
    private InteractableUIPartLoader _interactableUI;
    private HashSet<PlayerInterface> _focusedPlayers = new HashSet<PlayerInterface>();
    private bool _isQuitting;
    private Coroutine _keySlottingRoutine;

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();
        _interactableUI = GetComponent<InteractableUIPartLoader>();

        // Enter the state at start.
        GetCurrentData().EnterState(null);

        PlayerReferenceManager.Instance.SharedPlayerKeyManager.OnCurrentGalaxyPortalKeyCountChange
            .AddListener(CheckStateRefresh);
        // The listener only reports changes, so the current count is checked once to cover keys
        // collected before this portal spawned.
        CheckStateRefresh(0, PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount);
        
        PlayerReferenceManager.Instance.OnPlayerStateChange.AddListener(OnPlayerStateChangeListener);
    }

    private void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    private void OnDestroy()
    {
        // Skipped while quitting, because PlayerReferenceManager may already be destroyed and
        // using Instance then could fail.
        if (!_isQuitting)
        {
            PlayerReferenceManager.Instance.SharedPlayerKeyManager.OnCurrentGalaxyPortalKeyCountChange
                .RemoveListener(CheckStateRefresh);
            PlayerReferenceManager.Instance.OnPlayerStateChange.RemoveListener(OnPlayerStateChangeListener);
        }
    }

    private void OnPlayerStateChangeListener(PlayerData playerData, PlayerData.PlayerState oldState, PlayerData.PlayerState newState)
    {
        // While active, a player going down or getting up re-picks between Active and
        // ActivePlayersDowned through GoToState.
        if (_currentState == PortalState.Active || _currentState == PortalState.ActivePlayersDowned)
        {
            if (newState == PlayerData.PlayerState.Down || oldState == PlayerData.PlayerState.Down)
            {
                GoToState(PortalState.Active);
            }
        }
    }

    /// <summary>
    /// Checks if the portal has enough keys to activate. If so, start inserting keys.
    /// </summary>
    private void TryInsertKeys()
    {
        // OnInteract only calls this in HasKeys, so the else branch only runs if it is called from
        // somewhere else.
        if (_currentState == PortalState.HasKeys)
        {
            GoToState(PortalState.SlottingKeys);
            Events.OnStartSlottingKeys.Invoke(null);
            _keySlottingRoutine = StartCoroutine(SlotAllKeys());
        }
        else
        {
            Events.OnTriggerInteractWithoutEnoughKeys.Invoke(null);
        }
    }

    /// <summary>
    /// To be called when at portal and want to use it.
    /// Requires that there is a reference to SceneDataManager.
    /// </summary>
    private void EnterPortal()
    {
        Vector3 bossPosition = Vector3.zero;
        GalaxyBossAreaManager bossAreaManager = null;
        // The boss area is only looked up outside the lobby; in the lobby bossAreaManager stays
        // null, so the boss branch cannot run there.
        if(!SceneDataManager.Instance.IsLobbyScene())
        {
            bossAreaManager = GalaxyBossAreaManager.Instance;
            if(bossAreaManager != null)
                bossPosition = bossAreaManager.MyTransform.position;
        }

        if (!string.IsNullOrEmpty(NextBiomeID))
        {
            // Progress is recorded before OnPortalEnter fires and before the state change, so
            // listeners and the travel state see the new biome.
            GalaxyProgressRuntimeManager.Instance.AddGalaxyProgressData(NextBiomeID, NextBiomeSeed);
        }
        
        Events.OnPortalEnter.Invoke(this);

        // trigger game state.
        if (IsWinState) // win game state
        {
            GameLogic.Instance.ChangeState<GameStateWin>();
        }
        else if (IsEnteringNextGalaxy)  // Check if we're already entering something else.
        {
            // Going to next galaxy.
            if (SceneDataManager.Instance.IsLobbyScene())
            {
                GameStateLobby lobbyState = GameLogic.Instance.GetState<GameStateLobby>();

                // Get the travel substate and change to it.
                PreTravelLobbySubstate preTravelState = (PreTravelLobbySubstate) lobbyState.GetState(typeof(PreTravelLobbySubstate));
                preTravelState.SharedPortalPosition = this.transform.position;
                lobbyState.ChangeState(preTravelState);
            }
            else if (GalaxyProgressRuntimeManager.Instance.GetRealGalaxyIndexBecauseSkips() >= GalaxyProgressDataManager.Instance.BiomeIDs.Count - 1)  // go back to lobby
            {
                GameStatePlaying playingState = GameLogic.Instance.GetState<GameStatePlaying>();
                PreTravelPlayingSubstate preTravelState = (PreTravelPlayingSubstate) playingState.GetState(typeof(PreTravelPlayingSubstate));
                                
                // GoToLobby and GoToNextGalaxy are set explicitly because the substate object is
                // reused between trips and keeps earlier values.
                preTravelState.GoToNextGalaxy = false;
                preTravelState.GoToLobby = true;
                preTravelState.SharedPortalPosition = this.transform.position;
                
                playingState.ChangeState(preTravelState);
            }
            else
            {
                GameStatePlaying playingState = GameLogic.Instance.GetState<GameStatePlaying>();

                // Get the travel substate and change to it.
                PreTravelPlayingSubstate preTravelState = (PreTravelPlayingSubstate) playingState.GetState(typeof(PreTravelPlayingSubstate));
                
                preTravelState.GoToNextGalaxy = true;
                preTravelState.SharedPortalPosition = this.transform.position;
                
                playingState.ChangeState(preTravelState);
            }
        }
        else if (bossAreaManager != null) // Entering the boss fight.
        {
            GameStatePlaying playingState = GameLogic.Instance.GetState<GameStatePlaying>();

            // Get the travel substate and change to it.
            PreTravelPlayingSubstate preTravelState = (PreTravelPlayingSubstate) playingState.GetState(typeof(PreTravelPlayingSubstate));
            preTravelState.GoToNextGalaxy = false;
            preTravelState.SharedPortalPosition = this.transform.position;

            // Boss fight data
            preTravelState.TargetPosition = bossPosition;
            preTravelState.IsTravellingToBoss = true;
            preTravelState.ActionOnDoneCallback = OnTravelToBossLoad;
            // The boss is activated before the fade-out, once travel to its position has finished.
            preTravelState.ActionOnPreFadeOutCallback = OnTravelToBossDone;
            
            playingState.ChangeState(preTravelState);
        }
        else // Going back to lobby.
        {
            GameStatePlaying playingState = GameLogic.Instance.GetState<GameStatePlaying>();
            
            PreTravelPlayingSubstate preTravelState = (PreTravelPlayingSubstate) playingState.GetState(typeof(PreTravelPlayingSubstate));
            preTravelState.GoToNextGalaxy = false;
            preTravelState.GoToLobby = true;
            preTravelState.SharedPortalPosition = this.transform.position;
            
            playingState.ChangeState(preTravelState);
        }
        InfoDisplayManager.Instance.SetMarker(false);
    }

    private void OnTravelToBossLoad()
    {
    }

    private void OnTravelToBossDone()
    {
        GalaxyBossAreaManager bossAreaManager = GalaxyBossAreaManager.Instance;
        bossAreaManager.ActivateBoss();
    }

    /// <summary>
    /// This is for changing the active state of the portal, which changes the gameobjects attached to it.
    /// </summary>
    /// <param name="state">The desired new state.</param>
    public void GoToState(PortalState state)
    {
        // check if active state requires using activeplayersdowned
        if (state == PortalState.Active)
        {
            // Active is always stored as ActivePlayersDowned while any player is down, so callers
            // can request Active and get the right variant.
            state = PlayerReferenceManager.Instance.IsAnyPlayerDowned ? PortalState.ActivePlayersDowned : PortalState.Active;
        }

        // Cache previous state.
        PortalState previousState = _currentState;
        // The comparison runs after the downed-player substitution, so asking for Active while
        // already ActivePlayersDowned with players still down does nothing.
        if (state == _currentState)
            return;
        
        // The old state's data has to be read before _currentState changes, so EnterState can turn
        // off objects the new state does not share.
        StateData previousData = GetCurrentData();

        _currentState = state;
        GetCurrentData().EnterState(previousData);
        // A state change refreshes the prompt content but does not show or hide the prompt; only
        // focus changes do that.
        SetUIMessage(false);

        // Check for any special case things like stopping key routing.
        if (previousState == PortalState.SlottingKeys)
        {
            // If this is active.
            if (_currentState == PortalState.Active || _currentState == PortalState.ActivePlayersDowned)
            {
                StoryDirectorRuntimeManager.Instance.CallStoryDataForPortalActivate();
            }
        }
    }
    
    /// <summary>
    /// Added as key count change listener in OnSpawnEnable.
    /// This checks whether the key count has changed to a lower or higher in comparison to what we need.
    /// If above or equal to what we need, set state to HasKeys. If less than what we need, and we are currently have keys, then set state to RequireKeys.
    /// </summary>
    /// <param name="oldKeyCount">Old number of keys</param>
    /// <param name="newKeyCount">New number of keys</param>
    private void CheckStateRefresh(int oldKeyCount, int newKeyCount)
    {
        // Only RequireKeys and HasKeys react to key count changes; slotting and active states stay
        // as they are when the pool changes.
        if (_currentState == PortalState.RequireKeys && KeyCountRequired <= newKeyCount)
        {
            GoToState(PortalState.HasKeys);
        }
        else if (_currentState == PortalState.HasKeys && KeyCountRequired > newKeyCount) 
        {
            GoToState(PortalState.RequireKeys);
        }
    }

    /// <summary>
    /// Gives the PortalStateData that has the given state.
    /// </summary>
    /// <param name="state">Looks for a PortalStateData that has a state that is equal.</param>
    /// <returns></returns>
    public StateData GetStateData(PortalState state)
    {
        for (int i = 0; i < Data.Count; i++)
        {
            if (Data[i].State == state)
            {
                return Data[i];
            }
        }
        
        return null;
    }

    /// <summary>
    /// Gets the PortalStateData element in the list that has the current state that the portal is in.
    /// </summary>
    /// <returns>Returns null if it doesn't exist. Returns the PortalStateData if it exists.</returns>
    private StateData GetCurrentData()
    {
        return GetStateData(_currentState); 
    }

    /// <summary>
    /// Gets the state data and depending on the settings, it will display in the overhead ui and in the infoheader.
    /// </summary>
    /// <returns>The state data object. Null if none exists for the current state.</returns>
    private StateData GetStateMessage()
    {
        StateData stateData = GetCurrentData();
        
        if (stateData != null)
        {
            return stateData;
        }

        return null;
    }

    void OnDisable()
    {
        // Cancel slotting.
        if (_keySlottingRoutine != null)
        {
            // Slot the furthest key we were slotting.
            while (CheckAndUseGalaxyPortalKey())
            {
                // Keep slotting keys until we've slotted everything.
            }
            
            // Force change to active state.
            Events.OnPortalActivated.Invoke(this);
            // Activation visuals are forced on here because GoToState below may resolve to
            // ActivePlayersDowned, whose object list can differ from Active's.
            GetStateData(PortalState.Active).ActiveObjects.GameObjectSetActive(true);
            GoToState(PortalState.Active);

            _keySlottingRoutine = null;
        }
    }

	/// <summary>
	/// Coroutine for slotting all the galaxy keys into the portal at once.
	/// </summary>
	/// <returns></returns>
	private IEnumerator SlotAllKeys()
	{
        while (CheckAndUseGalaxyPortalKey())
	    {
	        // Spacing the slots over KeyCountRequired + 1 intervals leaves a gap before
	        // activation, so KeySlotTime 3 with 2 keys waits 1 second per key.
	        yield return new WaitForSeconds(KeySlotTime / (KeyCountRequired + 1));
	    }
	    Events.OnPortalActivated.Invoke(this);
	    GetStateData(PortalState.Active).ActiveObjects.GameObjectSetActive(true);
	    yield return new WaitForSeconds(PortalActivateAnimationTime);
	    GoToState(PortalState.Active);

	    _keySlottingRoutine = null;
	}

    private bool CheckAndUseGalaxyPortalKey()
    {
        // Slotting stops when the state leaves SlottingKeys or the required count is reached, so
        // each key is taken from the shared pool only once.
        bool isNotDone = _currentState == PortalState.SlottingKeys && SlottedKeysCount < KeyCountRequired;
        if (isNotDone)
        {
            // This lowers the shared key count, which fires the count-change listener;
            // CheckStateRefresh ignores it because the state is SlottingKeys here.
            PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount--;
            SlottedKeysCount++;
            Events.OnPortalKeyAdded.Invoke(this, SlottedKeysCount);
        }

        return isNotDone;
    }

    public void OnFocused(PlayerInterface playerInterface)
    {
        // A HashSet is used so one player focusing twice counts once, and the header hides only
        // after the last focused player leaves.
        _focusedPlayers.Add(playerInterface);
        SetUIMessage(true);
        Events.OnTriggerFocused.Invoke(playerInterface.gameObject);
    }
	
	public void OnInteract(PlayerInterface playerInterface)
    {
	    // Input in SlottingKeys or ActivePlayersDowned is ignored, so nobody can enter while a
	    // player is down.
	    if (_currentState == PortalState.RequireKeys)
	    {
	        Events.OnTriggerInteractWithoutEnoughKeys.Invoke(null);
	    }
	    else if (_currentState == PortalState.HasKeys)
	    {
	        TryInsertKeys();
	    }
	    else if (_currentState == PortalState.Active)
	    {
	        EnterPortal();
	    }
    }
	
	public void OnLoseFocus(PlayerInterface playerInterface)
    {
	    Events.OnTriggerLoseFocus.Invoke(playerInterface.gameObject);
	    _focusedPlayers.Remove(playerInterface);
        if (_focusedPlayers.Count == 0)
        {
            _interactableUI.SetInteractableUIPartDisplayActive(false);
            InfoDisplayManager.Instance.HideInfoHeader();
        }
    }
	
	public void OnInteractContinuous(PlayerInterface playerInterface) { }

    /// <summary>
    /// This handles the UI display of the trigger and the galaxy information.
    /// </summary>
    /// <param name="changeDisplayed">If true, it might make an overhead prompt go active/inactive and the header info enable/disable.</param>
    private void SetUIMessage(bool changeDisplayed)
    {
        StateData data = GetStateMessage();
        if (data == null)
        {
            if (changeDisplayed)
            {
                _interactableUI.SetInteractableUIPartDisplayActive(false);
                InfoDisplayManager.Instance.HideInfoHeader();
            }
            return;
        }
        
        if (changeDisplayed)
        {
            _interactableUI.SetInteractableUIPartDisplayActive(true);
        }
        
        _interactableUI.GetInteractableUIPartDisplay().Setup(data.UIPartData, data.UICustomData, Vector2.zero);
        // The prompt shows the required key count, while the header below shows progress against
        // it.
        _interactableUI.GetInteractableUIPartDisplay().SetDescription(KeyCountRequired.ToString());

        if (changeDisplayed)
        {
            if (data.ShowHeaderInfo)
            {
                int currentGalaxyPortalKeyCount =
                    PlayerReferenceManager.Instance.SharedPlayerKeyManager.CurrentGalaxyPortalKeyCount;
                // For example, 2 keys with 3 required reads "2/3" with fill 0.667; with
                // KeyCountRequired 0 the float division gives infinity or NaN rather than
                // throwing.
                string keyProgressText = currentGalaxyPortalKeyCount + "/" + KeyCountRequired;
                InfoDisplayManager.Instance.DisplayInfoHeader(keyProgressText, Image,
                    currentGalaxyPortalKeyCount * 1.0f / KeyCountRequired,
                    0f,
                    SortOrder);
            }
            else
            {
                InfoDisplayManager.Instance.HideInfoHeader();
            }
        }
    }
}
