/*
 * Drives a step-by-step controls tutorial over a serialized list of OnboardingControl steps, shown
 * through InfoDisplayManager during a run. Run start recomputes every step's target from the
 * active player count and shows the panel. Each frame, Update advances the step once its target is
 * met or polls player presses and held time. Minimap steps instead count game state transitions
 * through a subscribed callback. Setting CurrentControlIndex unsubscribes the old step, skips
 * keyboard-excluded steps, ends the tutorial at -1 and refreshes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

public class ControlsOnboardingManager : MonoBehaviour
{
    #region HandyStuff
    //**********
    //Singleton reference
    private static ControlsOnboardingManager _instance;
    public static ControlsOnboardingManager RawInstance
    {
        get
        {
            return _instance;
        }
    }
    public static ControlsOnboardingManager Instance
    {
        get
        {
            Create();
            return _instance;
        }
    }

    public static string ResourcePath = "ControlsOnboardingManager";
    /// <summary>
    /// Looks up an existing instance in the scene first, and only if none is found instantiates the
    /// prefab at ResourcePath and takes its component.
    /// </summary>
    public static void Create()
    {
        if (_instance == null)
        {
            _instance = FindObjectOfType(typeof(ControlsOnboardingManager)) as ControlsOnboardingManager;
            if (_instance == null)
            {
                _instance = (Instantiate(Resources.Load(ResourcePath)) as GameObject).GetComponent<ControlsOnboardingManager>();
            }
        }

        if (_instance == null)
        {
            Debug.LogWarning("Instance is null");
        }
    }
    //**********
    #endregion

    //**********
    //Public
    //**********
    [Serializable]
    public struct OnboardingControl
    {
        public string Description;
        public int OverrideSortingLayer;
        public bool HideControls;

        public ContextAction Control;
        public bool DoIgnoreKBMPlayers;
        public enum MeasureType { Count, Time }
        public MeasureType Type;
        /// <summary>
        /// TargetValue is the configured goal in presses or seconds; TrueTargetValue is derived
        /// from it at run start and is what completion is checked against.
        /// </summary>
        public float TargetValue;
        [NonSerialized]
        public float TrueTargetValue;
        public bool DoMultiplyByPlayerCount;

        [NonSerialized]
        public float CurrentValue;
    }

    public int CurrentControlIndex
    {
        get
        {
            return _currentControlIndex;
        }
        // The step being left must be unsubscribed before the index changes, otherwise its
        // GameLogic listeners would stay attached.
        set
        {
            //Unsubscribe from an event for the current step
            if ( _currentControlIndex >= 0 && _currentControlIndex < _controls.Count)
            {
                ClearApropriateEvent(_controls[_currentControlIndex].Control);
            }

            _currentControlIndex = value;

            //Subscribe to an event for the next step
            if (_currentControlIndex >= 0)
            {
                bool hasKB = InputManager.HasKeyboardPlayer;

                //Ignore all KBM players
                if (hasKB && PlayerReferenceManager.Instance.ActivePlayerCount == 1)
                {
                    while (_currentControlIndex < _controls.Count && _controls[_currentControlIndex].DoIgnoreKBMPlayers)
                    {
                        _currentControlIndex++;
                    }
                }

                //We reached the end, done
                if (_currentControlIndex >= _controls.Count)
                {
                    _currentControlIndex = -1;
                }

                if (_currentControlIndex >= 0 && _currentControlIndex < _controls.Count)
                {
                    //Without a subscribed event the player input is checked manually
                    SubscribeToApropriateEvent(_controls[_currentControlIndex].Control, () => { IncreaseControlCount(1); });
                }
                else
                {
                    ResetPlayers();
                }
            }

            if (_isVisible)
            {
                RefreshState();
            }
        }
    }

    public bool IsVisible
    {
        get
        {
            return _isVisible;
        }
        set
        {
            _isVisible = value;
            ResetPlayers();
            RefreshState();
        }
    }

    public string ControlsSeparator = " / ";
    //**********
    //Serialized
    [SerializeField]
    List<OnboardingControl> _controls = new List<OnboardingControl>();
    //**********

    //**********
    //Private
    //**********
    int _currentControlIndex;
    bool _isVisible;

    bool SubscribeToApropriateEvent(ContextAction action, Action callback)
    {
        switch (action)
        {
            case ContextAction.Minimap:
                //Minimap
                if (_firstTimeCall)
                {
                    GameLogic.Instance.OnStateChanged.AddListener(StateChangeListener);
                }
                else
                {
                    GameLogic.Instance.GetState<GameStatePlaying>().OnSubstateChanged.AddListener(PlayingSubstateChangeListener);
                }
                _firstTimeCall = !_firstTimeCall;

                _subscribedCallback = callback;
                return true;
            default:
                return false;
        }
    }

    void ClearApropriateEvent(ContextAction action)
    {
        // Both listeners are removed whichever one was added; a null callback means nothing was
        // subscribed.
        if (_subscribedCallback != null)
        {
            switch (action)
            {
                case ContextAction.Minimap:
                    //Minimap
                    GameLogic.Instance.OnStateChanged.RemoveListener(StateChangeListener);
                    GameLogic.Instance.GetState<GameStatePlaying>().OnSubstateChanged.RemoveListener(PlayingSubstateChangeListener);

                    _subscribedCallback = null;

                    break;
                default:
                    break;
            }
        }
    }

    bool _firstTimeCall = true;
    Action _subscribedCallback;
    void StateChangeListener(AbstractMachineState prev, AbstractMachineState next)
    {
        if (next is GameStateHub)
        {
            if (_subscribedCallback != null)
            {
                _subscribedCallback();
            }
        }
    }

    void PlayingSubstateChangeListener(AbstractMachineState prev, AbstractMachineState next)
    {
        if (next is TravellingPlayingSubstate)
        {
            // The travelling substate counts only while GameLogic's current state is still the
            // playing state.
            if (GameLogic.Instance.CurrentState is GameStatePlaying)
            {
                if (_subscribedCallback != null)
                {
                    _subscribedCallback();
                }
            }
        }
    }

    //Helper
    public void ResetState()
    {
        CurrentControlIndex = 0;

        for (int i = 0; i < _controls.Count; i++)
        {
            // OnboardingControl is a struct, so each entry is copied, edited and written back to
            // the list; editing the copy alone would leave the list unchanged.
            OnboardingControl control = _controls[i];
            control.CurrentValue = 0f;

            if (control.DoMultiplyByPlayerCount)
            {
                int playerCount = PlayerReferenceManager.Instance.ActivePlayerCount;

                if (control.DoIgnoreKBMPlayers && InputManager.HasKeyboardPlayer)
                {
                    playerCount--;
                }

                // Example: TargetValue 2 with three active players, one on keyboard, and
                // DoIgnoreKBMPlayers set gives (3 - 1) * 2 = 4.
                control.TrueTargetValue = playerCount * control.TargetValue;
            }
            else
            {
                // Without player scaling the goal stays TargetValue, or becomes 0 when keyboard
                // players are ignored and the only active player uses the keyboard, so the step
                // completes at once.
                control.TrueTargetValue = control.TargetValue * (control.DoIgnoreKBMPlayers && InputManager.HasKeyboardPlayer && PlayerReferenceManager.Instance.ActivePlayerCount == 1 ? 0 : 1);
            }

            _controls[i] = control;
        }
    }

    void SkipTutorialListener(AbstractMachineState prev, AbstractMachineState next)
    {
        if (next is PreTravelPlayingSubstate)
        {
            // Skipping sets the index to -1, which unsubscribes the current step and makes
            // RefreshState hide the panel while visible.
            SkipTutorial();
            InfoDisplayManager.Instance.HideInfoPanel(true);
        }
    }

    void SkipTutorial()
    {
        CurrentControlIndex = -1;
    }
    //**********

    private void Start()
    {
        // The manager survives scene loads, and the run and substate listeners added here are not
        // removed anywhere in this class.
        DontDestroyOnLoad(gameObject);
        RunManager.OnRunStarted.AddListener(RunStartedListener);
        RunManager.OnRunEnded.AddListener(RunEndedListener);

        GameLogic.Instance.GetState<GameStatePlaying>().OnSubstateChanged.AddListener(SkipTutorialListener);
    }

    void RunStartedListener()
    {
        // Same target computation as ResetState, but the step index is left unchanged.
        for (int i = 0; i < _controls.Count; i++)
        {
            OnboardingControl control = _controls[i];
            control.CurrentValue = 0f;

            if (control.DoMultiplyByPlayerCount)
            {
                int playerCount = PlayerReferenceManager.Instance.ActivePlayerCount;

                if (control.DoIgnoreKBMPlayers && InputManager.HasKeyboardPlayer)
                {
                    playerCount--;
                }

                control.TrueTargetValue = playerCount * control.TargetValue;
            }
            else
            {
                control.TrueTargetValue = control.TargetValue * (control.DoIgnoreKBMPlayers && InputManager.HasKeyboardPlayer && PlayerReferenceManager.Instance.ActivePlayerCount == 1 ? 0 : 1);
            }

            _controls[i] = control;
        }

        // Setting IsVisible calls ResetPlayers and RefreshState, so the current step appears as
        // soon as the run starts.
        IsVisible = true;
    }

    void RunEndedListener(RunManager.RunResult result)
    {
        IsVisible = false;
    }

    void ResetPlayers()
    {

    }

    void IncreaseControlCount(int amount)
    {
        // Adds one to the current step's value using the struct copy-and-write-back pattern.
        OnboardingControl control = _controls[CurrentControlIndex];
        control.CurrentValue += 1;
        _controls[CurrentControlIndex] = control;
    }

    private void Update()
    {
        if (_isVisible && _currentControlIndex >= 0)
        {
            OnboardingControl currentControl = _controls[CurrentControlIndex];
            // Completion is checked on the frame after the value reaches its target, and advancing
            // through the setter moves on to the next applicable step.
            if (currentControl.TrueTargetValue <= currentControl.CurrentValue)
            {
                CurrentControlIndex++;
            }
            else
            {
                bool hasListening = false;
                // Input is polled only when no event callback is subscribed, i.e. for every step
                // except Minimap.
                if (_subscribedCallback == null)
                {
                    //We manually subscribe to the button event here
                    bool doBreak = false;
                    PlayerReferenceManager.Instance.ForeachActivePlayer((PlayerData playerData) =>
                    {
                        // Dead players are ignored, and once one player has contributed held time
                        // this frame the rest are skipped.
                        if (doBreak || playerData.SessionData.State == PlayerData.PlayerState.Dead)
                        {
                            return;
                        }

                        // A player counts as listening unless keyboard players are ignored and
                        // this one uses the keyboard.
                        if (!currentControl.DoIgnoreKBMPlayers || !playerData.SessionData.IsKeyboardPlayer)
                        {
                            hasListening = true;

                            switch (currentControl.Type)
                            {
                                case OnboardingControl.MeasureType.Count:
                                    if (InputManager.GetPlayerButtonDown(currentControl.Control, playerData.PlayerID))
                                    {
                                        IncreaseControlCount(1);
                                        // The local copy is reloaded after the increment so later
                                        // players in the same frame add to the updated count; e.g.
                                        // two players pressing together move a target of 4 from 0
                                        // to 2.
                                        currentControl = _controls[CurrentControlIndex];
                                    }
                                    break;
                                case OnboardingControl.MeasureType.Time:
                                    if (InputManager.GetPlayerButton(currentControl.Control, playerData.PlayerID))
                                    {
                                        // Held time accrues once per frame however many players
                                        // hold the button, so a target of 3 is reached after about
                                        // three seconds of holding.
                                        currentControl.CurrentValue += Time.deltaTime;
                                        _controls[CurrentControlIndex] = currentControl;
                                        doBreak = true;
                                    }
                                    break;
                                default:

                                    break;
                            }
                        }
                    });

                    if (!hasListening)
                    {
                        // With no eligible player, the value is pushed past the target so the next
                        // frame advances the step instead of waiting for input no one can give.
                        currentControl.CurrentValue = currentControl.TrueTargetValue + 1;
                        _controls[CurrentControlIndex] = currentControl;
                    }
                }

                // Progress is the ratio of current value to target, e.g. 1.5 seconds held of 3
                // gives 0.5.
                InfoDisplayManager.Instance.UpdateInfoProgress(currentControl.CurrentValue / currentControl.TrueTargetValue);
            }
        }
    }

    void RefreshState()
    {
        if (_isVisible && _currentControlIndex >= 0)
        {
            // Gamepad sprites for all players are fetched once; slot i from 1 to 3 uses sprite i -
            // 1.
            var additionalSprites = InputHelper.GetAllPlayerGamepadActionSprites(_controls[_currentControlIndex].Control, -1);
            bool firstAdded = true;
            string currentParsedControls = string.Empty;

            if (!_controls[CurrentControlIndex].HideControls)
            {
                // Four slots are built. Slot 0 is the keyboard when its device is taken and
                // keyboard players are not ignored, and slots 1 to 3 are gamepad sprite tags. All
                // are joined by ControlsSeparator, so keyboard plus two gamepads yields keys /
                // sprite / sprite.
                for (int i = 0; i < 4; i++)
                {
                    if (i == 0 && InputManager.IsDeviceTaken(0))
                    {
                        if (!_controls[CurrentControlIndex].DoIgnoreKBMPlayers)
                        {
                            if (firstAdded)
                            {
                                firstAdded = false;
                            }
                            else
                            {
                                currentParsedControls += ControlsSeparator;
                            }

                            currentParsedControls += InputHelper.GetPlayerKeyboardActionString(_controls[_currentControlIndex].Control, InputManager.KeyboardPlayerNumber, -1, " ");
                        }
                    }
                    else if (i > 0 && i - 1 < additionalSprites.Count)
                    {
                        if (firstAdded)
                        {
                            firstAdded = false;
                        }
                        else
                        {
                            currentParsedControls += ControlsSeparator;
                        }

                        currentParsedControls += additionalSprites[i - 1].GetTMProSpriteTag();
                    }
                }
            }

            float hideValue;
            // A Count step with a target of one press gets -1 and every other step 0;
            // Approximately avoids an exact float comparison on the derived target.
            if (_controls[_currentControlIndex].Type == OnboardingControl.MeasureType.Count && Mathf.Approximately(_controls[_currentControlIndex].TrueTargetValue, 1))
            {
                hideValue = -1f;
            }
            else
            {
                hideValue = 0f;
            }

            InfoDisplayManager.Instance.DisplayInfoPanel(currentParsedControls + " " + _controls[_currentControlIndex].Description, null, hideValue, 2f, _controls[_currentControlIndex].OverrideSortingLayer);
        }
        else
        {
            InfoDisplayManager.Instance.HideInfoPanel(false);
        }
    }
}
