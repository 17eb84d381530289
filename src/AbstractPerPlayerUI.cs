/*
 * Per-player selection panel base: subclasses supply the four selection actions, which are driven
 * by optional left/right buttons and, while the game is in the lobby state, by the owning player's
 * movement, accept/interact and cancel input. Initialize must run first. It activates the panel,
 * binds its PlayerData and fills the header and the accept/cancel footer hints for the player's
 * keyboard or gamepad. It then marks the panel open and raises OnOpen. Disabling marks it closed
 * and raises OnClose unless a destroy or quit flag is already set.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractPerPlayerUI : MonoBehaviour {
    // Child scripts override these 4 abstract methods
    //  for user input
    // these can also be called directly
    public abstract void PreviousSelection();
    public abstract void NextSelection();
    public abstract void ConfirmSelection();
    public abstract void CancelSelection();

    [Header("Player Data")]
    public string HeaderPrefix = "Player ";
    public Text PlayerHeaderText;

    /// <summary>
    /// Set true by Initialize and false in OnDisable.
    /// </summary>
    public bool IsOpen { get; set; }
    public PlayerData Data { get; protected set;  } 
    // set in initialize, get by self to get data
    // this should have a reference to its player data

    public SafeEvent<AbstractPerPlayerUI> OnOpen = new SafeEvent<AbstractPerPlayerUI>();
    public SafeEvent<AbstractPerPlayerUI> OnClose = new SafeEvent<AbstractPerPlayerUI>();
    public SafeEvent<AbstractPerPlayerUI,bool> OnAccept = new SafeEvent<AbstractPerPlayerUI,bool>();
    public SafeEvent<AbstractPerPlayerUI> OnCancel = new SafeEvent<AbstractPerPlayerUI>();
    public SafeEvent<AbstractPerPlayerUI> OnSelectionChange = new SafeEvent<AbstractPerPlayerUI>();

	// Use this for initialization
	void Start () {
        // Each button is optional; an unassigned one simply adds no listener.
        if (LeftButton) LeftButton.onClick.AddListener(OnLeftClick);
        if (RightButton) RightButton.onClick.AddListener(OnRightClick);
	}

    public virtual void OnLeftClick()
    {
        PreviousSelection();
    }

    public virtual void OnRightClick()
    {
        NextSelection();
    }

    /// <summary>
    /// Reads Data.PlayerID, so it depends on Initialize having bound Data. Input is polled only
    /// while the current game state is GameStateLobby.
    /// </summary>
    protected virtual void Update()
    {
        if (GameLogic.Instance.CurrentState is GameStateLobby)
        {
            if (InputManager.GetPlayerButtonDown(ContextAction.UIMovement, Data.PlayerID))
            {
                Vector2 dir = InputManager.GetPlayerVector(ContextAction.UIMovement, Data.PlayerID);
                // Only the sign of the horizontal axis matters: x = 0.7 calls NextSelection, x =
                // -1 calls PreviousSelection, and x = 0 (purely vertical movement) does nothing.
                if (dir.x != 0)
                {
                    if (dir.x > 0)
                    {
                        NextSelection();
                    }
                    else
                    {
                        PreviousSelection();
                    }
                }
            }

            // Accept and Interact both confirm. Cancel is checked only when neither confirm button
            // went down this frame, so one frame never both confirms and cancels.
            if (InputManager.GetPlayerButtonDown(ContextAction.Accept, Data.PlayerID) || InputManager.GetPlayerButtonDown(ContextAction.Interact, Data.PlayerID))
            {
                ConfirmSelection();
            }
            else if (InputManager.GetPlayerButtonDown(ContextAction.Cancel, Data.PlayerID))
            {
                CancelSelection();
            }
        }
    }

    //optional but recommended
    // override and call base for specialized initialization
    public virtual void Initialize(PlayerData playerData)
    {
        // Activation comes first so the object and its Update are live. Data is set before
        // RefreshControlsDisplay because that method reads Data.PlayerID.
        gameObject.SetActive(true);
        Data = playerData;

        RefreshControlsDisplay();

        if(PlayerHeaderText != null)
        {
            // A player with PlayerID 0 gets "Player 1"; a null or empty prefix leaves just "1".
            var h = (string.IsNullOrEmpty(HeaderPrefix) ? "" : HeaderPrefix)
                             + (playerData.PlayerID + 1).ToString();
            PlayerHeaderText.text = h;
        }

        IsOpen = true;
        OnOpen.Invoke(this);
    }

    void RefreshControlsDisplay()
    {
        // Nothing is looked up when neither footer display is assigned. A gamepad number below
        // zero is logged as an error and leaves the displays unchanged. Zero selects the keyboard
        // mapping and shows the key name as text, and any positive number shows the gamepad's
        // sprite.
        if (AcceptDisplay != null || CancelDisplay != null)
        {
            int gamepadId = InputManager.GetPlayerGamepadNumber(Data.PlayerID);
            if (gamepadId < 0)
            {
                Debug.LogError("NO GAMEPAD FOUND FOR PLAYER " + Data.PlayerID);
            }
            else if (gamepadId == 0)
            {
                var kbm = InputManager.GetKeyboardPlayerMapping(Data.PlayerID);
                if (AcceptDisplay != null)
                {
                    AcceptDisplay.SetIconsAndText("Accept", 
                        kbm.Get(ContextAction.Interact).ToString(), null, null);
                    AcceptDisplay.SetActiveIcons(true, false, false);
                }
                if (CancelDisplay != null)
                {
                    CancelDisplay.SetIconsAndText("Cancel", 
                        kbm.Get(ContextAction.Cancel).ToString(), null, null);
                    CancelDisplay.SetActiveIcons(true, false, false);
                }
            }
            else
            {
                SetupUI(InputManager.GetGamepad(gamepadId));
            }
        }
    }

    void SetupUI(AbstractGamepad gamepad)
    {
        // Only the first input bound to each action is shown. The accept hint uses the Interact
        // binding and the cancel hint the Cancel binding, with sprites taken from the gamepad's
        // DisplayTheme.
        var interactIn = InputManager.GetGamepadPlayerMapping(Data.PlayerID).Get(ContextAction.Interact);
        var interactIn1 = interactIn[0];
        var cancelIn = InputManager.GetGamepadPlayerMapping(Data.PlayerID).Get(ContextAction.Cancel);
        var cancelIn1 = cancelIn[0];

        var theme = gamepad.DisplayTheme;
        var interactData = theme.GetData(interactIn1);
        var cancelData = theme.GetData(cancelIn1);

        if (AcceptDisplay != null)
        {
            AcceptDisplay.SetIconsAndText("Accept", null, null, interactData.DisplaySprite);
            AcceptDisplay.SetActiveIcons(false, false, true);
        }
        if (CancelDisplay != null)
        {
            CancelDisplay.SetIconsAndText("Cancel", null, null, cancelData.DisplaySprite);
            CancelDisplay.SetActiveIcons(false, false, true);
        }
    }
    
    /// <summary>
    /// Flags read by OnDisable to keep OnClose from firing once the object is being destroyed or
    /// the application is quitting.
    /// </summary>
    bool _isDestroyFrame;
    bool _isApplicationQuit;

    void OnDestroy()
    {
        _isDestroyFrame = true;
    }

    void OnApplicationQuit()
    {
        _isApplicationQuit = true;
    }

    void OnDisable()
    {
        // IsOpen is cleared even when OnClose is suppressed.
        IsOpen = false;
        if (!_isDestroyFrame && !_isApplicationQuit)
        {
            OnClose.Invoke(this);
        }
    }

    public virtual void Close()
    {
        
    }

    [Header("Controls display")]
    public FooterUIEntityDisplay
        AcceptDisplay;

    public FooterUIEntityDisplay CancelDisplay;

    [Header("Button control")]
    public Button LeftButton;

    [Header("Button control")]
    public Button RightButton;
}
