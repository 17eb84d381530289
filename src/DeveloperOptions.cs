/*
 * Runs a developer overlay that persists across scene loads, builds a list of switchable panels
 * and polls keyboard shortcuts every frame. Start removes duplicate copies, wires the panels and
 * subscribes to scene and game-state changes. After that, Update drives everything: gameplay
 * toggles, test-cycle control, canvas scale and sorting, pointer feedback, selection clearing and
 * self-revive. Both panel buttons and SetupUI go through ActivatePanel, which tracks the shown
 * panel in CurrentPanelIndex. Cursor handling reacts when the canvas is toggled and when the game
 * state changes, and it defers the state-change case by one frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Belvaren.Systems;
using System.Reflection;

public class DeveloperOptions : MonoBehaviour
{
    /// <summary>
    /// Backing field for both accessors. It is assigned by the Instance lookup or by the private
    /// setter.
    /// </summary>
    private static DeveloperOptions _instance;

    /// <summary>
    /// Returns the stored instance without searching the scene, so callers can test whether one
    /// exists without triggering FindObjectOfType.
    /// </summary>
    public static DeveloperOptions RawInstance
    {
        get { return _instance; }
    }

    /// <summary>
    /// While the field is null, each read searches the loaded scenes and caches the result. Start
    /// compares this value against itself to detect duplicates.
    /// </summary>
    public static DeveloperOptions Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DeveloperOptions>();
            }

            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// Shortcut key to toggle visibility of the canvas object.
    /// </summary>
    public KeyCode ToggleKey = KeyCode.F11;
    public KeyCode EditorPauseKey = KeyCode.B;
    /// <summary>
    /// Keyboard key to switch between scale modes for the canvas object. Cycles between constant pixel and scaling with the window.
    /// </summary>
    public KeyCode SwitchCanvasScaleModeKey = KeyCode.F10;
    /// <summary>
    /// Keyboard key to cycle through the custom canvas sorting orders.
    /// </summary>
    public KeyCode SwitchCanvasSortingOrderModeKey = KeyCode.F9;
    private Transform _myTransform;

    /// <summary>
    /// Caches the component's transform on first access. Auto-deselection uses it to test whether
    /// the selected object sits under this overlay.
    /// </summary>
    public Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
            {
                _myTransform = transform;
            }
            return _myTransform;
        }
    }

    [Header("Canvas Properties")]
    /// <summary>
    /// The root GameObject of the developer ops canvas.
    /// </summary>
    public GameObject CanvasGameObject;
    /// <summary>
    /// The main Canvas object on this game object.
    /// </summary>
    public Canvas Canvas;
    /// <summary>
    /// The Canvas Scaler (for the main root canvas of this UI).
    /// </summary>
    public CanvasScaler CanvasScaler;
    /// <summary>
    /// Cycled by SwitchCanvasSortingOrderModeKey. CurrentSortingOrderIndex indexes into this array
    /// and wraps at its length.
    /// </summary>
    public int[] CustomSortingOrders = new int[] { 30900, 32665 };
    public int CurrentSortingOrderIndex = 0;

    [Header("Self Revive")]
    public bool UseSelfRevive = true;
    /// <summary>
    /// Per-player input action read in CheckSelfRevive while that player is down.
    /// </summary>
    public ContextAction SelfReviveAction = ContextAction.Special;
    public ContextAction SelfDownKillAction = ContextAction.Nitro;
    public bool UseSelfKill = false;

    [Header("Shortcuts")]
    public KeyCode ResetAllProgressKey = KeyCode.Print;
    public KeyCode ToggleInvulnerabilityKey = KeyCode.I;
    public KeyCode ToggleGameCycleTesterKey = KeyCode.F2;
    public KeyCode ToggleGameplayCycleTesterKey = KeyCode.F5;

    [Header("Hide UI")]
    public KeyCode HideGameplayUIKey = KeyCode.U;
    public KeyCode ShowGameplayUIKey = KeyCode.J;
    public KeyCode ToggleGameplayUIKey = KeyCode.K;
    public KeyCode ToggleInvulnerabilityOverrideKey = KeyCode.L;

    [Header("Panel Properties")]
    public int CurrentPanelIndex = -1;
    /// <summary>
    /// The list of developer panels, that can be activated per script call or switched between a custom button.
    /// </summary>
    public List<DeveloperPanel> PanelList = new List<DeveloperPanel>();

    /// <summary>
    /// Tries to get the transform of the first active player.
    /// </summary>
    public Transform TryGetFirstPlayerTransform()
    {
        // Only player slot 0 is examined. Each missing link in the chain logs its own warning and
        // returns null instead of throwing.
        if (PlayerReferenceManager.RawInstance == null)
        {
            Debug.LogWarning("No Player Reference - Player Reference Manager. Raw Instance is null");
            return null;
        }

        int numberOfPlayers = PlayerReferenceManager.Instance.ActivePlayerCount;
        if (numberOfPlayers == 0)
        {
            Debug.LogWarning("No Player Reference - Player Reference Manager - Player Data List is empty");
            return null;
        }

        PlayerInterface playerInterface = PlayerReferenceManager.Instance.GetPlayer(0).SessionData.Interface;

        if (playerInterface == null)
        {
            Debug.LogWarning("No Player Reference - Player Reference Manager - Player Data List [0] - Entity Interface is null");
            return null;
        }

        Transform playerTransform = playerInterface.ObjectTransform;

        if (playerTransform == null)
        {
            Debug.LogWarning("No Player Reference - Player Reference Manager - Player Data List [0] - Entity Interface - Entity Transform is null");
            return null;
        }

        return playerTransform;
    }

    [Header("Test Pointer Over Object")]
    public Image PointerOverObjectImage;
    public Color PointerOverObjectColor = Color.red;
    public Color PointerNotOverObjectColor = Color.gray;
    [Header("Selection Properties")]
    public bool UseAutoDeselection = true;

    private void Start()
    {
        // Instance resolves to whichever DeveloperOptions the lookup found first, so every other
        // copy destroys its whole GameObject and stops here.
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        if (Instance == null) Instance = this;

        SetupUI();

        SceneManager.activeSceneChanged += OnSceneChanged;

        if (GameLogic.RawInstance != null)
        {
            GameLogic.Instance.OnStateChanged.AddListener(OnStateChangedListenerCursor);
            // Apply the current state once right away, because the listener only fires on later
            // changes. The old state is passed as null.
            OnStateChangedListenerCursor(null, GameLogic.Instance.CurrentState);
        }

        // Treats the overlay as visible, so in the playing or lobby state the gameplay cursor mode
        // is chosen.
        CheckCursor(true);
    }

    private void OnStateChangedListenerCursor(AbstractMachineState oldState, AbstractMachineState newState)
    {
        StartCoroutine(CheckCursorDelayed(oldState, newState));
    }

    private IEnumerator CheckCursorDelayed(AbstractMachineState oldState, AbstractMachineState newState)
    {
        // Wait one frame, so the check reads the canvas state after the state-change handler has
        // returned.
        yield return null;

        CheckCursor(CanvasGameObject.activeSelf);
    }

    /// <summary>
    /// Only the playing and lobby states are handled, and other states leave the cursor alone. When
    /// the overlay is hidden and a keyboard player exists, the cursor is also left as it is.
    /// </summary>
    private void CheckCursor(bool areWeActive)
    {
        if (GameLogic.RawInstance != null)
        {
            if (GameLogic.Instance.CurrentState is GameStatePlaying || GameLogic.Instance.CurrentState is GameStateLobby)
            {
                if (areWeActive)
                {
                    ChangeCursorActive(CustomCursorEffectsManager.CursorMode.Gameplay);
                }
                else
                {
                    if (InputManager.HasKeyboardPlayer == false)
                    {
                        ChangeCursorActive(CustomCursorEffectsManager.CursorMode.None);
                    }
                }
            }
        }
    }

    private void ChangeCursorActive(CustomCursorEffectsManager.CursorMode mode)
    {
    }

    private void OnSceneChanged(Scene oldScene, Scene newScene)
    {
        RefreshPanelsOnSceneChanged();
    }

    private void RefreshPanelsOnSceneChanged()
    {
        for (int i = 0; i < PanelList.Count; i++)
        {
            DeveloperPanel panel = PanelList[i];
            panel.RefreshOnSceneChanged(this, i);
        }
    }

    private void SetupUI()
    {
        // Each panel is wired once, refreshed for the current scene and then hidden, so afterwards
        // only the panel that ActivatePanel picks is visible.
        for (int i = 0; i < PanelList.Count; i++)
        {
            DeveloperPanel panel = PanelList[i];

            panel.SetupOnce(this, i);
            panel.RefreshOnSceneChanged(this, i);

            panel.gameObject.SetActive(false);
        }

        if (PanelList.Count > 0)
        {
            ActivatePanel(0);
        }
        else
        {
            Debug.LogWarning("No developer panels set up");
        }
    }

    /// <summary>
    /// Requesting the index already shown does nothing, so Activate is not run again. Example: with
    /// CurrentPanelIndex at -1, ActivatePanel(0) hides nothing, shows panel 0 and calls its
    /// Activate. A later ActivatePanel(2) hides panel 0 first.
    /// </summary>
    public void ActivatePanel(int i)
    {
        if (i != CurrentPanelIndex)
        {
            if (CurrentPanelIndex >= 0 && CurrentPanelIndex < PanelList.Count) PanelList[CurrentPanelIndex].gameObject.SetActive(false);

            CurrentPanelIndex = i;

            PanelList[CurrentPanelIndex].gameObject.SetActive(true);
            PanelList[CurrentPanelIndex].Activate();
        }
    }

    private void ToggleGameplayUI()
    {
        // Flips the stored setting, then pushes the new value to every UI target.
        SetGameplayUIActive(!RuntimeGameplaySettings.Instance.ShowGameplayUI);
    }

    private void SetGameplayUIActive(bool value)
    {
        RuntimeGameplaySettings.Instance.ShowGameplayUI = value;
        PlayerReferenceManager.Instance.SetAllPlayerUIActive(value);

        // These managers are optional, and each canvas is only touched when its manager exists.
        if (InfoDisplayManager.Instance != null)
        {
            InfoDisplayManager.Instance.MainCanvas.enabled = value;
        }

        if (SharedPlayerGameplayDataUIManager.Instance != null)
        {
            SharedPlayerGameplayDataUIManager.Instance.MainCanvas.enabled = value;
        }

        if (BossStatDisplayDataManager.Instance != null)
        {
            BossStatDisplayDataManager.Instance.MainCanvas.enabled = value;
        }

        // FindObjectsOfType returns only the active objects present now. Displays created or
        // enabled later keep their own canvas state.
        InteractableUIPartDisplay[] interactableUIPartDisplays = FindObjectsOfType<InteractableUIPartDisplay>();

        for (int i = 0; i < interactableUIPartDisplays.Length; i++)
        {
            interactableUIPartDisplays[i].MainCanvas.enabled = value;
        }

        UIEntityStatDisplay[] entityStatDisplays = FindObjectsOfType<UIEntityStatDisplay>();

        for (int i = 0; i < entityStatDisplays.Length; i++)
        {
            entityStatDisplays[i].MainCanvas.enabled = value;
        }
    }

    private void TogglePlayerInvulnerableOverrideUI()
    {
        RuntimeGameplaySettings.Instance.InvokeInvulnerableOverrideEvent = !RuntimeGameplaySettings.Instance.InvokeInvulnerableOverrideEvent;
    }

    /// <summary>
    /// The reference point for the 2D mouse position.
    /// </summary>
    public Transform MouseObj;

    [Header("PS4 Options")]
    public bool UseVirtualMouse = false;

    [Header("Cycles")]
    public UnityEngine.UI.Text CyclesText;

    /// <summary>
    /// Called to toggle the Dev Ops UI visibility.
    /// </summary>
    public void ToggleDevOpsCanvas()
    {
        CanvasGameObject.SetActive(!CanvasGameObject.activeSelf);
        CheckCursor(CanvasGameObject.activeSelf);
    }

    private static Action<PlayerData> po;

    private void Update()
    {
        if (Input.GetKeyDown(ToggleInvulnerabilityKey))
        {
            // Each active player's override is flipped on its own, so mixed values stay mixed: A
            // on and B off become A off and B on. Players in other states are skipped.
            PlayerReferenceManager.Instance.ForeachActivePlayerInterface((playerData) =>
            {
                if (playerData.SessionData.State == PlayerData.PlayerState.Active)
                {
                    PlayerEntity playerEntity = playerData.SessionData.Interface.PlayerEntity;
                    playerEntity.IsInvulnerableOverride = !playerEntity.IsInvulnerableOverride;
                }
            });
        }

        if (Input.GetKeyDown(ToggleGameplayCycleTesterKey))
        {
            // True when there is no tester instance or it is disabled. In that case the key starts
            // testing; otherwise it stops it.
            bool currentIsTesting = GameplayDevopsCycleTester.Instance == null || !GameplayDevopsCycleTester.Instance.enabled;

            if (currentIsTesting)
            {
                GameplayDevopsCycleTester.StartTesting();
            }
            else
            {
                GameplayDevopsCycleTester.StopTesting();
            }
        }

        if (Input.GetKeyDown(ToggleGameCycleTesterKey))
        {
            // Same pattern, but whether a run is in progress is read from IsRunning rather than
            // from the component's enabled flag.
            bool currentIsTesting = GameCycleTester.RawInstance == null || !GameCycleTester.RawInstance.IsRunning;

            if (currentIsTesting)
            {
                GameCycleTester.StartTesting();
            }
            else
            {
                GameCycleTester.StopTesting();
            }
        }

        // Refreshed every frame: the text shows PhaseCount while a run is active and is hidden
        // otherwise.
        if (GameCycleTester.RawInstance != null && GameCycleTester.RawInstance.IsRunning)
        {
            CyclesText.enabled = true;
            CyclesText.text = GameCycleTester.RawInstance.PhaseCount + "";
        }
        else
        {
            CyclesText.enabled = false;
        }

        if (Input.GetKeyDown(ResetAllProgressKey))
        {
            AccountReferenceManager.Instance.GlobalProgressionManager.ResetProgression();
        }

        if (Input.GetKeyDown(HideGameplayUIKey))
        {
            SetGameplayUIActive(false);
        }

        if (Input.GetKeyDown(ShowGameplayUIKey))
        {
            SetGameplayUIActive(true);
        }

        if (Input.GetKeyDown(ToggleGameplayUIKey))
        {
            ToggleGameplayUI();
        }

        if (Input.GetKeyDown(ToggleInvulnerabilityOverrideKey))
        {
            TogglePlayerInvulnerableOverrideUI();
        }

        if (Input.GetKeyDown(ToggleKey))
        {
            ToggleDevOpsCanvas();
        }

        if (Input.GetKeyDown(SwitchCanvasScaleModeKey))
        {
            // Any mode other than ConstantPixelSize, including ConstantPhysicalSize, switches to
            // ConstantPixelSize.
            if (CanvasScaler.uiScaleMode == CanvasScaler.ScaleMode.ConstantPixelSize)
            {
                CanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            }
            else
            {
                CanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
            }
        }

        if (Input.GetKeyDown(SwitchCanvasSortingOrderModeKey))
        {
           // The index advances before it is applied. With the default array, the first press
           // moves from index 0 to 1 and sets 32665, and the second press wraps to 0 and sets
           // 30900.
           CurrentSortingOrderIndex = (CurrentSortingOrderIndex + 1) % CustomSortingOrders.Length;
            Canvas.sortingOrder = CustomSortingOrders[CurrentSortingOrderIndex];
        }

        DrawVirtualPS4Mouse();

        // Gives a live cue of whether the event system sees the pointer over a UI object.
        PointerOverObjectImage.color = EventSystem.current.IsPointerOverGameObject() ? PointerOverObjectColor : PointerNotOverObjectColor;

        if (UseAutoDeselection)
        {
            if (InputManager.GetPlayerButtonUp(ContextAction.Accept) || Input.GetMouseButtonUp(0))
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
                    // Clears the selection only when the selected object is this overlay's
                    // transform or one of its descendants, so selections elsewhere survive an
                    // Accept release or a left-click release.
                    if (currentSelected.transform.IsChildOf(MyTransform))
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                    }                   
                }
            }
        }

        CheckSelfRevive();
    }

    private void CheckSelfRevive()
    {
        if (UseSelfRevive && PlayerReferenceManager.RawInstance != null)
        {
            int p = PlayerReferenceManager.RawInstance.ActivePlayerCount;
            PlayerReferenceManager.RawInstance.ForeachActivePlayer((PlayerData pdata) =>
            {
                // For each active player who is down, pressing SelfReviveAction this frame revives
                // them. The kill action is checked only when self-kill is enabled and revive was
                // not pressed, so pressing both in the same frame revives.
                if (pdata.SessionData.State == PlayerData.PlayerState.Down)
                {
                    if (InputManager.GetPlayerButtonDown(SelfReviveAction, pdata.PlayerID))
                    {
                        PlayerReferenceManager.RawInstance.ForceRevivePlayer(pdata.PlayerID);
                    }
                    else if (UseSelfKill && InputManager.GetPlayerButtonDown(SelfDownKillAction, pdata.PlayerID))
                    {
                        PlayerReferenceManager.RawInstance.ForceKillPlayer(pdata.PlayerID);
                    }
                }
            });
        }
    }

    private void DrawVirtualPS4Mouse()
    {
    }
}
