/*
 * Tracks four player slots through a lobby lifecycle and derives one overall lobby state from
 * them. Each time a slot or the lobby state changes, it switches the scene objects and fires the
 * Enter and Exit events configured for the old and new state. Start builds the initial slot
 * states, clears every non-current state, then activates the current ones. Room and hallway
 * callbacks move players between states, and each is followed by CheckSetLobbyState. During the
 * first phase, ManualUpdate registers new controllers, and each new player is led through pilot
 * picking and then ship picking.
 */
using UnityEngine;
using UnityEngine.Events;

public class LobbySpaceStationManager : MonoBehaviour
{
	public enum LobbyPlayerState
	{
		Unregistered = 0
		, Picking
		, InRoom
		, InHallway
		, Out
	}

	public enum LobbyState
	{
		AllPlayersInRooms = 0
		, SomePlayersInHallway
		, AllPlayersInHallway
		, SomePlayersOut
		, AllPlayersOut
	}
	
	[System.Serializable]
	public class StateEvents
	{
		public UnityEvent Enter = new UnityEvent();
		public UnityEvent Exit = new UnityEvent();
	}

	[System.Serializable]
	public class LobbyEvents
	{
		public SafeEvent OnFirstPlayerSelectShip = new SafeEvent();
		public SafeEvent OnFirstPlayerSelectPilot = new SafeEvent();

		public StateEvents AllPlayersInRooms = new StateEvents();
		public StateEvents SomePlayersInHallway = new StateEvents();
		public StateEvents AllPlayersInHallway = new StateEvents();
		public StateEvents SomePlayersOut = new StateEvents();
		public StateEvents AllPlayersOut = new StateEvents();
	}

	[System.Serializable]
	public class LobbyObjects
	{
		public GameObject[] AllPlayersInRoomsObjects = new GameObject[0];
		public GameObject[] SomePlayersInHallwayObjects = new GameObject[0];
		public GameObject[] AllPlayersInHallwayObjects = new GameObject[0];
		public GameObject[] SomePlayersOutObjects = new GameObject[0];
		public GameObject[] AllPlayersOutObjecs = new GameObject[0];
	}

	[System.Serializable]
	public class PerPlayerEvents
	{
		public StateEvents Unregistered = new StateEvents();
		public StateEvents Picking = new StateEvents();
		public StateEvents InRoom = new StateEvents();
		public StateEvents InHallway = new StateEvents();
		public StateEvents Out = new StateEvents();
	}

	[System.Serializable]
	public class PerPlayerObjects
	{
		public GameObject[] UnregisteredObject = new GameObject[0];
		public GameObject[] PickingObject = new GameObject[0];
		public GameObject[] InRoomObjects = new GameObject[0];
		public GameObject[] InHallwayObjects = new GameObject[0];
		public GameObject[] OutObjects = new GameObject[0];
	}

	/// <summary>
	/// Assigned in Start, so it is null before this component has started.
	/// </summary>
	public static LobbySpaceStationManager Instance { get; protected set; }
	
	public LobbyEvents Events = new LobbyEvents();
	public LobbyObjects Objects = new LobbyObjects();

	[Header("Lobby State")]
	public LobbyState State;
	/// <summary>
	/// Set by OnApplicationQuit so OnDisable skips unsubscribing once the application is quitting.
	/// </summary>
	private bool _isApplicationQuit;

	/// <summary>
	/// These one-shot flags make each OnFirstPlayerSelect event fire at most once for this manager.
	/// </summary>
	private bool _firstPlayerSelectedPilot;
	private bool _firstPlayerSelectedShip;

	public bool IsFirstPhase
	{
		get
		{
			// False unless the game state machine is in GameStateLobby; the lock is taken from the
			// current state in Start and set again whenever another state becomes current.
			return !_isFirstPhaseLock && (State == LobbyState.AllPlayersInRooms || State == LobbyState.SomePlayersInHallway);
		}
	}


	[Header("Player State")]
	public LobbyPlayerState[] PlayerFlags = new LobbyPlayerState[MAX_NUMBER_OF_PLAYERS];
	public PerPlayerEvents[] PlayerEvents = new PerPlayerEvents[MAX_NUMBER_OF_PLAYERS];
	public PerPlayerObjects[] PlayerObjects = new PerPlayerObjects[MAX_NUMBER_OF_PLAYERS];

	[Header("Player registration")]
	public Canvas[] RegisterCanvases = new Canvas[MAX_NUMBER_OF_PLAYERS];
	public ContextAction RegisterContextAction = ContextAction.Interact;
	/// <summary>
	/// Filled in Start from each registration canvas, including inactive children.
	/// </summary>
	ControlInfoTextFill[] _controlTextFills = new ControlInfoTextFill[MAX_NUMBER_OF_PLAYERS];

	const int MAX_NUMBER_OF_PLAYERS = 4;

	/// <summary>
	/// Starts true so IsFirstPhase reads false until Start has checked the current game state.
	/// </summary>
	bool _isFirstPhaseLock = true;

	public void Start()
	{
		Instance = this;
		_isFirstPhaseLock = !(GameLogic.Instance.CurrentState is GameStateLobby);

		for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
		{
			_controlTextFills[i] = RegisterCanvases[i].GetComponentInChildren<ControlInfoTextFill>(true);
		}

		InputManager.OnJoystickConnected.AddListener(UpdateDisplayConnected);
		InputManager.OnJoystickDisconnected.AddListener(UpdateDisplayDisconnected);

		// Both picking UIs report opening, so either one moves its player to Picking; players
		// already known to PlayerReferenceManager start InRoom.
		for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
		{
			UIPilotPickingRuntimeManager.Instance.PerPlayerUIs[i].UI.OnOpen.AddListener(OnStartPickingListener);
			UIShipPickingRuntimeManager.Instance.PerPlayerUIs[i].UI.OnOpen.AddListener(OnStartPickingListener);

			var data = PlayerReferenceManager.Instance.GetPlayer(i);
			if(data == null)
			{
				SetPlayerState(i, LobbyPlayerState.Unregistered);
			}
			else
			{
				PlayerEntersLobby(i);
			}
		}
		
		CheckSetLobbyState();

		// SetPlayerState only toggles on a change, so whatever the scene starts with is forced
		// consistent here: each non-current state's objects are deactivated and its Exit fires.
		foreach(LobbyPlayerState state in System.Enum.GetValues(typeof(LobbyPlayerState)))
		{
			for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
			{
				if(PlayerFlags[i] != state)
				{
					SetObjectsActive(i, state, false);
				}
			}
		}

		foreach(LobbyState state in System.Enum.GetValues(typeof(LobbyState)))
		{
			if(State != state)
			{
				SetLobbyObjectsActive(state, false);
			}
		}

		// The current state is then activated and its Enter fired, which also covers slots that
		// stayed Unregistered and never changed.
		for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
		{
			SetObjectsActive(i, true);
		}
		SetLobbyObjectsActive(true);

		RefreshRegistrationOptions();

		if(IsFirstPhase)
		{
			CameraManager.Instance.HardPositionOverride = true;
		}

		GameLogic.Instance.OnStateChanged.AddListener(OnStateChange);
	}

	void OnStateChange(AbstractMachineState oldState, AbstractMachineState newState)
	{
		// Only GameStateLobby clears the lock, so IsFirstPhase is false in every other game state.
		if(newState is GameStateLobby)
		{
			_isFirstPhaseLock = false;
		}
		else
		{
			_isFirstPhaseLock = true;
		}
		
		// Registration prompts depend on being in the lobby, so they are refreshed only when that
		// state is entered or left.
		if(newState is GameStateLobby || oldState is GameStateLobby)
		{
			RefreshRegistrationOptions();
		}
	}

	void OnApplicationQuit()
	{
		_isApplicationQuit = true;
	}

	void OnDisable()
	{
		if(!_isApplicationQuit)
		{
			GameLogic.Instance.OnStateChanged.RemoveListener(OnStateChange);
			InputManager.OnJoystickConnected.RemoveListener(UpdateDisplayConnected);
			InputManager.OnJoystickDisconnected.RemoveListener(UpdateDisplayDisconnected);
		}
	}

	/// <summary>
	/// Setting the current state again does nothing and fires no events; otherwise Exit runs for
	/// the old state before the flag changes and Enter runs for the new one after. The lobby state
	/// is not recomputed here.
	/// </summary>
	public void SetPlayerState(int playerId, LobbyPlayerState state)
	{
		if(PlayerFlags[playerId] != state)
		{
			Debug.LogFormat("LobbyPlayerState p:{0}::{1}->{2}", playerId, PlayerFlags[playerId], state);
			
			SetObjectsActive(playerId, false);
			{
				PlayerFlags[playerId] = state;
			}
			SetObjectsActive(playerId, true);
		}
	}

	/// <summary>
	/// A scan that reaches an Out slot stops at once, so Out outranks hallway. With
	/// ActivePlayerCount 3 and flags InHallway, InHallway, InRoom, Unregistered, the hallway count
	/// is 2, not 3, so the state stays SomePlayersInHallway. With no hallway or Out slot, the
	/// result is AllPlayersInRooms, even for Picking slots.
	/// </summary>
	public void CheckSetLobbyState()
	{
		int inHallwayCount = 0;
		int playerCount = PlayerReferenceManager.Instance.ActivePlayerCount;
		LobbyState lobbyState = LobbyState.AllPlayersInRooms;
		for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
		{
			if(PlayerFlags[i] == LobbyPlayerState.InHallway)
			{
				++inHallwayCount;
				lobbyState = LobbyState.SomePlayersInHallway;
			}
			else if(PlayerFlags[i] == LobbyPlayerState.Out)
			{
				lobbyState = LobbyState.SomePlayersOut;
				break;
			}
		}

		if(lobbyState == LobbyState.SomePlayersInHallway && inHallwayCount == playerCount)
		{
			lobbyState = LobbyState.AllPlayersInHallway;
		}
		else if(lobbyState == LobbyState.SomePlayersOut)
		{
			// The counter is reused here to count Out slots; with flags InHallway, Out, Out,
			// Unregistered and a count of 3, two Out slots leave SomePlayersOut.
			inHallwayCount = 0;
			for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
			{
				if(PlayerFlags[i] == LobbyPlayerState.Out)
				{
					++inHallwayCount;
				}
			}
			if(inHallwayCount == playerCount)
			{
				lobbyState = LobbyState.AllPlayersOut;
			}
		}

		SetLobbyState(lobbyState);
	}
	/// <summary>
	/// Works like SetPlayerState: the old state's objects go off and Exit fires before the new
	/// state's objects go on and Enter fires.
	/// </summary>
	public void SetLobbyState(LobbyState state)
	{
		if(State != state)
		{
			Debug.LogFormat("LobbyState ::{0}->{1}", State, state);
			
			SetLobbyObjectsActive(false);
			{
				State = state;
			}
			SetLobbyObjectsActive(true);
		}
	}

	public void SetLobbyObjectsActive(bool active)
	{
		SetLobbyObjectsActive(State, active);
	}
	public void SetLobbyObjectsActive(LobbyState state, bool active)
	{
		StateEvents events = null;
		GameObject[] objects = null;
		switch(state)
		{
			case LobbyState.AllPlayersInHallway: 
				events = Events.AllPlayersInHallway;
				objects = Objects.AllPlayersInHallwayObjects;
				break;
			case LobbyState.AllPlayersInRooms: 
				events = Events.AllPlayersInRooms;
				objects = Objects.AllPlayersInRoomsObjects;
				break;
			case LobbyState.AllPlayersOut: 
				events = Events.AllPlayersOut;
				objects = Objects.AllPlayersOutObjecs;
				break;
			case LobbyState.SomePlayersInHallway: 
				events = Events.SomePlayersInHallway;
				objects = Objects.SomePlayersInHallwayObjects;
				break;
			case LobbyState.SomePlayersOut: 
				events = Events.SomePlayersOut;
				objects = Objects.SomePlayersOutObjects;
				break;
		}
		
		objects.GameObjectSetActive(active);
		
		if(active)
		{
			events.Enter.Invoke();
		}
		else
		{
			events.Exit.Invoke();
		}
	}

	public void SetObjectsActive(int id, bool active)
	{
		var state = PlayerFlags[id];
		SetObjectsActive(id, state, active);
	}
	public void SetObjectsActive(int id, LobbyPlayerState state, bool active)
	{
		var objects = PlayerObjects[id];
		var events = PlayerEvents[id];
		StateEvents stateEvent;
		GameObject[] gameObjects;
		switch(state)
		{
			case LobbyPlayerState.InHallway:
				gameObjects = objects.InHallwayObjects;
				stateEvent = events.InHallway;
				break;
			case LobbyPlayerState.InRoom:
				gameObjects = objects.InRoomObjects;
				stateEvent = events.InRoom;
				break;
			case LobbyPlayerState.Out:
				gameObjects = objects.OutObjects;
				stateEvent = events.Out;
				break;
			case LobbyPlayerState.Picking:
				gameObjects = objects.PickingObject;
				stateEvent = events.Picking;
				break;
			// Unregistered shares its case with default, so any value outside the enum uses the
			// unregistered objects and events.
			case LobbyPlayerState.Unregistered: default:
				gameObjects = objects.UnregisteredObject;
				stateEvent = events.Unregistered;
				break;
		}

		gameObjects.GameObjectSetActive(active);
		if(active)
		{
			stateEvent.Enter.Invoke();
		}
		else
		{
			stateEvent.Exit.Invoke();
		}
	}

	public void ManualUpdate()
	{
		if(IsFirstPhase)
		{
			// A result of -1 means no device pressed the registration action this call.
			var input = InputManager.GetDeviceButtonDown(RegisterContextAction);
			
			if(input != -1)
			{
				bool alreadyExists = InputManager.IsDeviceTaken(input);
				if(!alreadyExists)
				{
					// The scan only confirms that a slot is free; PlayerReferenceManager.AddPlayer
					// chooses the id that is then used.
					int freeIndex = -1;
					for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
					{
						if(PlayerFlags[i] == LobbyPlayerState.Unregistered)
						{
							freeIndex = i;
							break;
						}
					}

					if(freeIndex >= 0)
					{
						AddNewPlayer(input);
					}
					else
					{
						Debug.Log("No more free slots :( ; waiting for LE2");
					}
				}
			}
		}
	}

	public void AddNewPlayer(int joystickPress)
	{
		var id = PlayerReferenceManager.Instance.AddPlayer(joystickPress);

		// The slot leaves Unregistered before the refresh, so its registration prompt is hidden in
		// the same step.
		SetPlayerState(id, LobbyPlayerState.Picking);

		RefreshRegistrationOptions();

		PlayerInitializedInLobby(id);
	}

	private void UpdateDisplayConnected(int joystickChanged)
	{
		// A newly connected joystick changes the prompts only when it is not yet mapped to a
		// player.
		if(InputManager.UnmappedDevices.Contains(joystickChanged))
		{
			RefreshRegistrationOptions();
		}
	}
	private void UpdateDisplayDisconnected(int joystickChanged)
	{
		RefreshRegistrationOptions();
	}
	private void RefreshRegistrationOptions()
	{
		if(ApplicationManager.Instance.IsApplicationQuitting)
		{
			return;
		}
		if(GameLogic.Instance.CurrentState is GameStateLobby)
		{
			// Each Unregistered slot in order gets a prompt while devices remain. For example,
			// with two unmapped devices, slot 0 registered and slots 1 to 3 free, slots 1 and 2
			// are shown and slot 3 is hidden. Each shown prompt lists every unmapped device.
			int[] devices = InputManager.UnmappedDevices.ToArray();
			int next = 0;
			for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
			{
				if(PlayerFlags[i] == LobbyPlayerState.Unregistered)
				{
					if(next < devices.Length)
					{
						_controlTextFills[i].Control = RegisterContextAction;
						_controlTextFills[i].Indices = devices;
						// An inactive canvas is only activated; an active one is redrawn directly
						// with FillDisplay.
						if(RegisterCanvases[i].gameObject.activeInHierarchy == false)
						{
							RegisterCanvases[i].gameObject.SetActive(true);
						}
						else
						{
							_controlTextFills[i].FillDisplay();
						}
						++next;
					}
					else
					{
						RegisterCanvases[i].gameObject.SetActive(false);
					}
				}
				else
				{
					RegisterCanvases[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			for(int i = 0; i < MAX_NUMBER_OF_PLAYERS; ++i)
			{
				RegisterCanvases[i].gameObject.SetActive(false);
			}
		}
	}

	public void PlayerEntersLobby(int playerId)
	{
		SetPlayerState(playerId, LobbyPlayerState.InRoom);
	}

	/// <summary>
	/// Starts the picking chain. Accepting a pilot opens the ship UI, and cancelling the ship UI
	/// comes back here. Each handler removes its own listeners, so every step is handled once.
	/// </summary>
	public void PlayerInitializedInLobby(int playerId)
	{
		UIPilotPickingRuntimeManager.Instance.ActivatePlayerUI(playerId);
		UIPilotPickingRuntimeManager.Instance.PerPlayerUIs[playerId].UI.OnAccept.AddListener(OnPilotUIAccept);
	}

	void OnShipUICancel(AbstractPerPlayerUI ui)
	{
		ui.Close();
		ui.OnCancel.RemoveListener(OnShipUICancel);
		ui.OnAccept.RemoveListener(OnShipUIAccept);
		PlayerInitializedInLobby(ui.Data.PlayerID);
	}

	void OnShipUIAccept(AbstractPerPlayerUI ui, bool changed)
	{
		if(!_firstPlayerSelectedShip)
		{
			_firstPlayerSelectedShip = true;
			Events.OnFirstPlayerSelectShip.Invoke();
		}
		ui.OnCancel.RemoveListener(OnShipUICancel);
		ui.OnAccept.RemoveListener(OnShipUIAccept);
	}

	void OnPilotUIAccept(AbstractPerPlayerUI ui, bool hasChanged)
	{
		if(!_firstPlayerSelectedPilot)
		{
			_firstPlayerSelectedPilot = true;
			Events.OnFirstPlayerSelectPilot.Invoke();
		}
		var id = ui.Data.PlayerID;
		UIShipPickingRuntimeManager.Instance.ActivatePlayerUI(id);
		ui.OnAccept.RemoveListener(OnPilotUIAccept);
		UIShipPickingRuntimeManager.Instance.PerPlayerUIs[id].UI.OnCancel.AddListener(OnShipUICancel);
		UIShipPickingRuntimeManager.Instance.PerPlayerUIs[id].UI.OnAccept.AddListener(OnShipUIAccept);
	}

	public void OnPlayerEnterRoom(int roomIndex)
	{
		// roomIndex is used as a player index. A player who is picking keeps that state, but the
		// lobby state is still recomputed.
		if(PlayerFlags[roomIndex] != LobbyPlayerState.Picking)
		{
			SetPlayerState(roomIndex, LobbyPlayerState.InRoom);
			CameraManager.Instance.HardPositionOverride = true;
		}

		CheckSetLobbyState();
	}

	public void OnPlayerExitRoom(int roomIndex)
	{
		SetPlayerState(roomIndex, LobbyPlayerState.InHallway);
		CheckSetLobbyState();
		// The camera override is released only once the lobby is outside its first phase.
		if(!IsFirstPhase)
		{
			CameraManager.Instance.HardPositionOverride = false;
		}
	}

	public void OnPlayerEnterHallway(int playerIndex)
	{
		if(PlayerFlags[playerIndex] == LobbyPlayerState.Out)
		{
			SetPlayerState(playerIndex, LobbyPlayerState.InHallway);
			CheckSetLobbyState();
		}
		else if(PlayerFlags[playerIndex] == LobbyPlayerState.InRoom)
		{
			// OnPlayerExitRoom already sets InHallway and recomputes the lobby, so the next two
			// calls change nothing. Players in any other state are ignored here.
			OnPlayerExitRoom(playerIndex);
			SetPlayerState(playerIndex, LobbyPlayerState.InHallway);
			CheckSetLobbyState();
		}
	}

	public void OnPlayerExitHallway(int playerIndex)
	{
		// Only a player in the hallway can move to Out; other states are ignored.
		if(PlayerFlags[playerIndex] == LobbyPlayerState.InHallway)
		{
			SetPlayerState(playerIndex, LobbyPlayerState.Out);
			CheckSetLobbyState();
		}
	}

	public void OnStartPickingListener(AbstractPerPlayerUI ui)
	{
		// A UI with no Data has no player bound, so it is ignored. OnClose is subscribed on each
		// open and removed again when it fires.
		if(ui.Data != null)
		{
			var id = ui.Data.PlayerID;
			SetPlayerState(id, LobbyPlayerState.Picking);
			
			ui.OnClose.AddListener(OnEndPickingListener);
		}
	}

	public void OnEndPickingListener(AbstractPerPlayerUI ui)
	{
		ui.OnClose.RemoveListener(OnEndPickingListener);

		if(ui.Data != null)
		{
			var id = ui.Data.PlayerID;
			
			if(UIPilotPickingRuntimeManager.Instance != null && UIShipPickingRuntimeManager.Instance != null)
			{
				// The player returns to InRoom only when neither the pilot UI nor the ship UI is
				// open, so closing one while the other is open keeps Picking.
				if(UIPilotPickingRuntimeManager.Instance.PerPlayerUIs[id].UI.IsOpen == false
				&& UIShipPickingRuntimeManager.Instance.PerPlayerUIs[id].UI.IsOpen == false)
				{
					SetPlayerState(id, LobbyPlayerState.InRoom);
				}
			}

		}
	}
}
