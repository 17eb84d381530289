/*
 * Drives the game on its own through repeated menu, lobby, playing, hub and paused states so that
 * long play cycles can be watched. While running, every state change reported by GameLogic goes to
 * RepeatRoutineRoutine, which stops any pending coroutine and starts Routine for GameLogic's
 * current state. Routine performs one scripted action for that state, such as adding a player,
 * picking pilots and ships, jumping, travelling to a random sector or returning to the lobby. The
 * listener then restarts Routine for whatever state follows. Each lobby visit counts one phase,
 * and the cycle stops once MaxPhaseCount is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameCycleTester : MonoBehaviour {
    /// <summary>
    /// Start begins cycling only when this is set and this component is the instance that survives.
    /// </summary>
    public bool DoRunOnStart;

    public int MaxPhaseCount = 50;
    /// <summary>
    /// Number of hub jumps made in one playing phase before pausing; with the default 0, the first
    /// normal playing substate goes straight to pause.
    /// </summary>
    public int MaxJumpCount;
    /// <summary>
    /// Seconds waited with WaitForSecondsRealtime, so the wait is not affected by Time.timeScale.
    /// </summary>
    public float SharedDelay = 0.5f;
    public int PhaseCount { get { return _phaseCount; } }

    // different than jump count because it doesn't HAVE to match it...
    [Header("Memory Dump")]
    public bool DoDumpMemoryLog;
    /// <summary>
    /// Only the entry at _currentDumpPhaseIndex is compared, and the index only moves forward, so
    /// entries must be ascending for all of them to be reached.
    /// </summary>
    public List<int> DumpPhases = new List<int>() {1, 10, 50, 100, 1000};

    [Header("Current State")]
    [SerializeField]
    private int _phaseCount;
    [SerializeField]
    private int _jumpCount;
    [SerializeField]
    private int _currentDumpPhaseIndex;
    [SerializeField]
    private bool _isRunning;
    public bool IsRunning { get { return _isRunning; } }
    /// <summary>
    /// Handle of the pending step; it is set back to null when a step finishes or is stopped.
    /// </summary>
    private Coroutine _routine;
    private bool _isWritingDump;

    #region Singleton

    private static GameCycleTester _instance;

    public static GameCycleTester RawInstance { get { return _instance; } }

    public static void StopTesting() {
        if (RawInstance != null && RawInstance.IsRunning) {
            RawInstance.StopRoutine();
        }
    }

    /// <summary>
    /// An existing instance that is already running is left alone, and a stopped one resumes
    /// without resetting _phaseCount. Otherwise a new object is created; its Start registers it as
    /// the instance. DoRunOnStart is cleared so that Start does not start a second cycle.
    /// </summary>
    public static void StartTesting() {
        if (RawInstance != null) {
            if (!RawInstance.IsRunning) {
                RawInstance.RepeatRoutineRoutine();
            }
        } else {
            GameObject forcedCycleTesterGO = new GameObject("GameCycleTester_Forced");
            GameCycleTester gct = forcedCycleTesterGO.AddComponent<GameCycleTester>();
            gct.DoRunOnStart = false;
            gct.CustomStartRoutine();
        }
    }

    /// <summary>
    /// Later duplicates destroy themselves, so the first instance to start is kept across scene
    /// loads.
    /// </summary>
    private void Start() {
        if (_instance == null) {
            _instance = this;
        } else {
            Destroy(gameObject);
            return;
        }
        if (_instance == this) {
            DontDestroyOnLoad(gameObject);
            if (DoRunOnStart) {
                CustomStartRoutine();
            }
        }
    }

    /// <summary>
    /// The GameLogic listener stays registered, but OnStateChanged ignores events while _isRunning
    /// is false.
    /// </summary>
    private void OnDisable() {
        StopRoutine();
    }

    private void OnDestroy() {
        if (_instance == this) {
            _instance = null;
        }
    }

    #endregion

    /// <summary>
    /// The state arguments are not used; Routine reads GameLogic.Instance.CurrentState instead.
    /// </summary>
    private void OnStateChanged(AbstractMachineState oldState, AbstractMachineState newState) {
        if (_isRunning) {
            RepeatRoutineRoutine();
        }
    }

    public void CustomStartRoutine() {
        _phaseCount = 0;
        RepeatRoutineRoutine(); // hook up event listener
    }

    /// <summary>
    /// Runs on every state change, so the HasListener check keeps the handler from being added more
    /// than once.
    /// </summary>
    private void RepeatRoutineRoutine() {
        if (!GameLogic.Instance.OnStateChanged.HasListener(OnStateChanged)) {
            GameLogic.Instance.OnStateChanged.AddListener(OnStateChanged);
        }
        // Stopping the previous step first keeps two steps from acting on different states at
        // once.
        if (_routine != null) {
            StopCoroutine(_routine);
            _routine = null;
        }
        _isRunning = true;
        _routine = StartCoroutine(Routine(GameLogic.Instance.CurrentState));
    }

    public void StopRoutine() {
        if (_routine != null) {
            StopCoroutine(_routine);
            _routine = null;
        }
        _isRunning = false;
    }

    private void ReportDone() {
        Debug.LogWarning("Done after " + _phaseCount + " phases");
    }

    private void DumpWriteCallback() {
        _isWritingDump = false;
    }

    /// <summary>
    /// Performs exactly one action for the given state and then ends; it does nothing if the cycle
    /// was stopped in the meantime.
    /// </summary>
    private IEnumerator Routine(AbstractMachineState state) {
        if (!_isRunning) {
            yield break;
        }

        if (state is GameStateMenu) {
            yield return new WaitForSecondsRealtime(SharedDelay);
            PlayerReferenceManager.Instance.AddPlayer(0); // joystick 0
            SceneDataManager.Instance.GoToLobbyScene();

        } else if (state is GameStateLobby) {
            // For example, with {1, 10, ...}, entering the lobby with _phaseCount at 1 moves the
            // index to 1, so 10 is the next value matched.
            if (DoDumpMemoryLog && DumpPhases.Count > _currentDumpPhaseIndex
                && _phaseCount == DumpPhases[_currentDumpPhaseIndex]) {
                _currentDumpPhaseIndex++;
            }

            // pass the cycle count
            _phaseCount++;
            // _phaseCount starts at 0 and increases on each lobby entry. With MaxPhaseCount 50,
            // the 50th entry stops before picking, so phases 1 to 49 are played.
            if (_phaseCount >= MaxPhaseCount) {
                ReportDone();
                _isRunning = false;
                _routine = null;
                yield break;
            }
            Debug.Log("Starting phase " + _phaseCount);

            yield return new WaitForSecondsRealtime(SharedDelay); // frame for next state setup
            // Player i advances the selection i times before confirming, so player 0 takes the
            // first pilot, player 1 the second, and so on.
            for (int i = 0; i < PlayerReferenceManager.Instance.ActivePlayerCount; i++) {
                // Known players enter the lobby in their rooms, so the picking is opened as for a
                // joining player.
                LobbySpaceStationManager.Instance.PlayerInitializedInLobby(i);
                UIPilotPickingPerPlayer perPlayerUI = (UIPilotPickingPerPlayer) UIPilotPickingRuntimeManager.Instance.PerPlayerUIs[i].UI;
                for (int j = 0; j < i; j++) {
                    perPlayerUI.NextSelection();
                }
                perPlayerUI.ConfirmSelection();
            }
            // Waits one frame after the pilots are confirmed and before the ship picking UIs are
            // used.
            yield return null;
            for (int i = 0; i < PlayerReferenceManager.Instance.ActivePlayerCount; i++) {
                UIShipPickingSingleShipManager shipPerPlayerUI = (UIShipPickingSingleShipManager) UIShipPickingRuntimeManager.Instance.PerPlayerUIs[i].UI;
                for (int j = 0; j < i; j++) {
                    shipPerPlayerUI.NextSelection();
                }
                shipPerPlayerUI.ConfirmSelection();
            } 
            yield return null;
            SceneDataManager.Instance.GoToGameplayScene();

        } else if (state is GameStatePlaying) {
            // Other playing substates do nothing here and wait for the next state change.
            if ((state as GameStatePlaying).CurrentState is NormalPlayingSubstate) {
                // jump
                if (_jumpCount < MaxJumpCount) {
                    yield return new WaitForSecondsRealtime(SharedDelay);
                    GalaxySpaceJumpManager.Instance.SetOverrideJump(false, false);
                    GameLogic.Instance.ChangeState<GameStateHub>();
                    // The count carries across hub trips within a playing phase. It is reset to 0
                    // when pausing, so the next phase gets the full MaxJumpCount again.
                    _jumpCount++;
                } else {
                    _jumpCount = 0;
                    (GameLogic.Instance.CurrentState as GameStatePlaying).GoToPausedState();
                }
            }
        } else if (state is GameStateHub) {
            // Draws random sectors until one is neither a boss sector nor the player's current
            // sector; the loop never ends if no sector qualifies.
            GalaxySector sector = null;
            while (sector == null) {
                GalaxySector temp = GalaxyHexGridGeneration.Instance.Sectors[Random.Range(0, GalaxyHexGridGeneration.Instance.Sectors.Count)];
                if (temp.IsBossSector || GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell().MySector == temp) {
                    sector = null;
                } else {
                    sector = temp;
                }
            }
            (GameLogic.Instance.CurrentState as GameStateHub).TravelToPoint(sector.ArriveCell.Id);

        } else if (state is GameStatePaused) {
            yield return new WaitForSecondsRealtime(SharedDelay);
            (GameLogic.Instance.CurrentState as GameStatePaused).GoToLobbyState();
        }

        // Clearing the handle marks the step as finished.
        _routine = null;
    }
}
