/*
 * Measures accumulated play time in one persistent instance and, when a win or all-players-dead
 * state arrives after the time limit has been passed, shows an object that only a key combination
 * dismisses. GameLogic state changes drive the timer state. If the limit has been passed, the
 * timer waits in WaitingForScreen until the loading fade-in finishes; then input is disabled and
 * the object is shown. Update adds time only while Running, and while Screen it polls the key
 * combination to reset the timer and go to the menu. Start reads GameLogic.Instance, so that must
 * already exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class TemporarySessionTimer : MonoBehaviour
{
    public enum TimerStateType { Stopped, Running, Paused, WaitingForScreen, Screen }



    private static TemporarySessionTimer _instance;

    [Header("Edit-Time")]
    public GameObject ActiveObject;
    /// <summary>
    /// Default is 900 seconds.
    /// </summary>
    public float TimeLimitSeconds = 15 * 60;
    /// <summary>
    /// Every key listed here must be held; with an empty list, PressKeyCode alone is enough.
    /// </summary>
    public List<KeyCode> DownKeyCodes = new List<KeyCode>() { KeyCode.LeftControl };
    public KeyCode PressKeyCode = KeyCode.F3;

    [Header("Run-Time")]
    public TimerStateType State;
    public float CurrentTime;



    public static TemporarySessionTimer RawInstance => _instance;



    void Start()
    {
        // The first instance to run Start claims the static slot, and any later duplicate destroys
        // its own GameObject.
        if (_instance == null)
        {
            _instance = this;
        }

        if (_instance == this)
        {
            DontDestroyOnLoad(gameObject);

            GameLogic.Instance.OnStateChanged.AddListener(OnGameLogicStateChangedListener);
            GameLogic.Instance.GetState<GameStateLoading>().OnStartingFadeInDone.AddListener(OnLoadingFadeDone);
            // A null old state counts as an initial arrival, so starting in the lobby starts a
            // stopped timer at once.
            OnGameLogicStateChangedListener(null, GameLogic.Instance.CurrentState);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    bool IsCodePressed()
    {
        for (int i = 0; i < DownKeyCodes.Count; i++)
        {
            if (!Input.GetKey(DownKeyCodes[i]))
            {
                return false;
            }
        }

        // GetKeyDown is true only in the frame the key goes down, so holding the combination fires
        // once.
        return Input.GetKeyDown(PressKeyCode);
    }

    void OnLoadingFadeDone()
    {
        if (State == TimerStateType.WaitingForScreen)
        {
            // Input stays disabled until the key combination is pressed in Update.
            InputManager.IsEnabled = false;
            ShowScreen();
        }
    }

    /// <summary>
    /// While the screen shows, state changes leave it alone: only the key combination ends it.
    /// The first check lets a lobby reached from the initial state or from loading start a stopped
    /// timer without touching a running one; any other arrival in the lobby falls through and
    /// resumes a paused timer.
    /// </summary>
    void OnGameLogicStateChangedListener(AbstractMachineState oldState, AbstractMachineState newState)
    {
        if (State == TimerStateType.Screen)
        {
            return;
        }

        if (oldState == null || GameStateLoading.CameFromOrIsLoading(oldState))
        {
            if (newState is GameStateLobby)
            {
                if (State == TimerStateType.Stopped)
                {
                    StartTimer();
                }
                return;
            }
        }

        if (newState is GameStateMenu)
        {
            StopTimer();
        }
        else if (newState is GameStateLobby || newState is GameStatePlaying)
        {
            State = TimerStateType.Running;
        }
        else if (newState is GameStatePaused || newState is GameStateControllerDisconnected)
        {
            State = TimerStateType.Paused;
        }
        else if (newState is GameStateWin || newState is GameStateAllPlayersDead)
        {
            // The comparison is strict, so a time exactly equal to the limit leaves the state
            // unchanged.
            if (CurrentTime > TimeLimitSeconds)
            {
                State = TimerStateType.WaitingForScreen;
            }
        }
    }

    void StartTimer()
    {
        State = TimerStateType.Running;
    }

    void StopTimer()
    {
        State = TimerStateType.Stopped;
        CurrentTime = 0;
    }

    void ShowScreen()
    {
        State = TimerStateType.Screen;
        ActiveObject.SetActive(true);
    }

    void Update()
    {
        // A zero timeScale halts accumulation even while Running.
        if (State == TimerStateType.Running && Time.timeScale > 0)
        {
            CurrentTime += Time.deltaTime;
        }
        else if (State == TimerStateType.Screen && IsCodePressed())
        {
            // StopTimer leaves the Screen state first, so the listener no longer ignores later
            // state changes.
            StopTimer();
            ActiveObject.SetActive(false);
            SceneDataManager.Instance.GoToMenuScene();
            InputManager.IsEnabled = true;
        }
    }
}
