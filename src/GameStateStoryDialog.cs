/*
 * Runs a story dialog as its own game state, pausing time and switching the audio mixer snapshot
 * for lobby or gameplay. Callers use a ShowDialog overload, which stores the data and an optional
 * camera focus (a player's position or a custom point) and then changes into this state.
 * OnStateStart starts ShowCRT: player UIs hide, the camera moves, ribbons slide in, the canvas
 * fades in, and the first line shows. When DialogDone is called, HideCRT plays those steps
 * backwards and leaves for the previous or overridden state. If the state is ended from elsewhere,
 * OnStateEnd snaps everything back at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStateStoryDialog : GameState
{
    [Header("GameStateStoryDialog")]
    public GameObject ActiveObject;

    public StoryDialogRuntimeManager DialogManager;

    [Header("UX - Player UI")]
    public float PlayerUITweenDuration = 0.1f;
    public float ShowCameraTweenSpeed = 2;
    public float HideCameraTweenSpeed = 2;

    [Header("UX - Black Ribbons")]
    public List<GoTweenPositionUI> RibbonTweens = new List<GoTweenPositionUI>();
    public float RibbonDuration = 0.5f;
    public float RibbonToCanvasDelay;

    [Header("UX - Canvas Group")]
    public CanvasGroupAlphaTween CanvasGroupTween;
    public float CanvasGroupDuration = 0.5f;

    [Header("UX - AUDIO")]
    public AudioClipPlayData DialogScreenAppearACPD;

    [Header("Mixer - Audio")]
    public AudioTransitionToSnapshotEffect LobbySnapshot;
    public AudioTransitionToSnapshotEffect GameplaySnapshot;

    [Header("Runtime")]
    public AbstractMachineState OverrideNextGameState;
    /// <summary>
    /// Lets code queue dialog data before entering the state. OnStateStart moves it into
    /// PreSetDialogDataToShow together with OverrideRelevantPlayerID, then clears it.
    /// </summary>
    public StoryDialogData OverrideDialogData;

    public int OverrideRelevantPlayerID = -1;

    public bool UseCustomPosition;
    public Vector3 CustomPosition;
    /// <summary>
    /// True when a player ID of 0 or above or a custom position was requested. Both exit paths use
    /// it to decide whether the camera has to be returned.
    /// </summary>
    public bool DidUseCameraPosition
    {
        get
        {
            return RelevantPlayerID >= 0 || UseCustomPosition;
        }
    }
    /// <summary>
    /// Distance the camera travelled in ShowCRT. HideCRT divides it by HideCameraTweenSpeed to time
    /// the return, so with a distance of 10 and the default speeds of 2, each leg takes 5 seconds.
    /// </summary>
    public float UsedDistance;

    /// <summary>
    /// The state to return to. It is not overwritten when entering from
    /// GameStateControllerDisconnected, so a controller check in between keeps the real origin.
    /// </summary>
    public AbstractMachineState _lastState;
    public AbstractMachineState LastState { get { return _lastState; } }

    public StoryDialogData PreSetDialogDataToShow;

    /// <summary>
    /// Set by HideCRT just before leaving. It tells OnStateEnd that the hide animation already ran,
    /// so no instant reset is needed.
    /// </summary>
    public bool DidChangeStateComeFromInside;

    /// <summary>
    /// A negative value means the camera does not focus on any player.
    /// </summary>
    public int RelevantPlayerID;

    // Careful with this, it is NOT set when coming from a dialogData-based ShowDialog().
    StoryDialogData _runtimeDataSOInstance;

    /// <summary>
    /// Drives every ribbon tween. Showing plays forward or jumps to the end; hiding plays in
    /// reverse or jumps to the start.
    /// </summary>
    public void ShowRibbons(bool show, bool instant)
    {
        if (show)
        {
            if (instant)
            {
                for (int i = 0; i < RibbonTweens.Count; i++)
                {
                    RibbonTweens[i].SetToEndInstant();
                }
            }
            else
            {
                for (int i = 0; i < RibbonTweens.Count; i++)
                {
                    RibbonTweens[i].StartTweenForward();
                }
            }
        }
        else
        {
            if (instant)
            {
                for (int i = 0; i < RibbonTweens.Count; i++)
                {
                    RibbonTweens[i].SetToStartInstant();
                }
            }
            else
            {
                for (int i = 0; i < RibbonTweens.Count; i++)
                {
                    RibbonTweens[i].StartTweenReverse();
                }
            }
        }
    }

    /// <summary>
    /// Player UI tweens run opposite to the ribbons: their start position is the visible one. So
    /// showing reverses or snaps to start, and hiding plays forward or snaps to end.
    /// </summary>
    public void ShowPlayerUIs(bool show, bool instant)
    {
        if (show)
        {
            if (instant)
            {
                PlayerReferenceManager.Instance.PlayerUIManagersExecuteAction((p) => p.GetComponent<GoTweenPositionUI>().SetToStartInstant());
            }
            else
            {
                PlayerReferenceManager.Instance.PlayerUIManagersExecuteAction((p) => p.GetComponent<GoTweenPositionUI>().StartTweenReverse());

            }
        }
        else
        {
            if (instant)
            {
                PlayerReferenceManager.Instance.PlayerUIManagersExecuteAction((p) => p.GetComponent<GoTweenPositionUI>().SetToEndInstant());
            }
            else
            {
                PlayerReferenceManager.Instance.PlayerUIManagersExecuteAction((p) => p.GetComponent<GoTweenPositionUI>().StartTweenForward());
            }
        }
    }

    /// <summary>
    /// The dialog UI starts hidden. Ribbon tween durations are copied from RibbonDuration once,
    /// here.
    /// </summary>
    void Awake()
    {
        ActiveObject.SetActive(false);
        for (int i = 0; i < RibbonTweens.Count; i++)
        {
            RibbonTweens[i].Duration = RibbonDuration;
        }
    }

    void ExitState()
    {
        // The override is cleared before the state changes, so it applies to a single exit only.
        AbstractMachineState nextState = OverrideNextGameState != null ? OverrideNextGameState : _lastState;
        OverrideNextGameState = null;

        // Check if we can go there state-wise
        if (PlayerReferenceManager.Instance.IsJoystickCheckRequired)
        {
            GameStateControllerDisconnected joystickCheck = GameLogic.Instance.GetState<GameStateControllerDisconnected>();
            joystickCheck.OverrideNextGameState = nextState;
            GameLogic.Instance.ChangeState(joystickCheck);
        }
        else
        {
            GameLogic.Instance.ChangeState(nextState);
        }
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        if (!(lastState is GameStateControllerDisconnected))
        {
            _lastState = lastState;
        }

        base.OnStateStart(lastState);

        // Override from code to show any SO
        if (OverrideDialogData != null)
        {
            PreSetDialogDataToShow = OverrideDialogData;
            RelevantPlayerID = OverrideRelevantPlayerID;
            OverrideDialogData = null;
        }

        if (PreSetDialogDataToShow != null)
        {
            // Records the dialog ID as seen in global progression before anything is shown.
            AccountReferenceManager.Instance.GlobalProgressionManager.UpdateSeenDialogID(PreSetDialogDataToShow.ID);
        }

        // Gameplay is frozen while the dialog is open, so every wait in the coroutines uses real
        // time. OnStateEnd sets the scale back to 1.
        Time.timeScale = 0;
        if (SceneDataManager.Instance.IsLobbyScene())
        {
            LobbySnapshot.Trigger(gameObject);
        }
        else
        {
            GameplaySnapshot.Trigger(gameObject);
        }
        // Reset on every entry; only HideCRT sets it, right before leaving.
        DidChangeStateComeFromInside = false;

        // Without dialog data nothing can be shown, so the state leaves again on the next frame.
        if (PreSetDialogDataToShow == null)
        {
            Debug.LogError("PreSetDialogDataToShow is null, exiting state!", gameObject);
            StartCoroutine("NextFrame");
        }
        else
        {
            // Started by name so that OnStateEnd can stop it by the same name.
            StartCoroutine("ShowCRT");
        }
    }

    IEnumerator NextFrame()
    {
        // To avoid recursion
        yield return null;

        ExitState();
    }

    IEnumerator ShowCRT()
    {
        DialogScreenAppearACPD.PlayClip(null);

        // Every player UI tween gets the same duration, so the waits below can use
        // PlayerUITweenDuration for all of them.
        PlayerReferenceManager.Instance.PlayerUIManagersExecuteAction((p) => p.GetComponent<GoTweenPositionUI>().Duration = PlayerUITweenDuration);

        ShowPlayerUIs(false, false);

        if (DidUseCameraPosition)
        {
            bool willUsePosition = true;

            Vector3 usedPosition = Vector3.zero;
            // In order or importance/specificity.
            if (RelevantPlayerID >= 0)
            {
                PlayerData usedPlayer = PlayerReferenceManager.Instance.GetPlayer(RelevantPlayerID);
                // If any link from the player to its interface is missing, the camera stays put,
                // but the wait below still covers the UI tween.
                if (usedPlayer == null || usedPlayer.SessionData == null || usedPlayer.SessionData.Interface == null)
                {
                    Debug.LogWarning("Dialogue triggered, something in player chain was null, not using the position");
                    willUsePosition = false;
                }
                else
                {
                    usedPosition = usedPlayer.SessionData.Interface.Position;
                }
            }
            else if (UseCustomPosition)
            {
                usedPosition = CustomPosition;
            }
            else
            {
                willUsePosition = false;
            }

            float customTime = 0;
            if (willUsePosition)
            {
                Vector3 cameraPos = CameraManager.Instance.TranslationTransform.position;

                float distance = (cameraPos - usedPosition).magnitude;

                // Travel time scales with distance: a camera 8 units away at a
                // ShowCameraTweenSpeed of 2 moves for 4 seconds.
                customTime = distance / ShowCameraTweenSpeed;
                UsedDistance = distance;

                CameraManager.Instance.GoToCustomPosition(usedPosition, customTime, true);
            }
            // Waits for whichever is longer, the UI tween or the camera move. For example, a 0.1 s
            // UI tween and a 4 s camera move wait 4 s.
            yield return new WaitForSecondsRealtime(Mathf.Max(PlayerUITweenDuration, customTime)); // so that it gets in sync
        }
        else
        {
            yield return new WaitForSecondsRealtime(PlayerUITweenDuration);
        }

        // The dialog UI is activated only after the player UIs have been moved away.
        ActiveObject.SetActive(true);

        ShowRibbons(true, false);

        yield return new WaitForSecondsRealtime(RibbonToCanvasDelay);

        // Loads the data into the dialog manager before the canvas fade starts. The first line
        // appears only once ShowStep is called below.
        DialogManager.ShowDialog(PreSetDialogDataToShow, true);

        CanvasGroupTween.Duration = CanvasGroupDuration;
        CanvasGroupTween.StartTweenForward();

        yield return new WaitForSecondsRealtime(CanvasGroupDuration);

        // Pads the wait so the ribbons finish before the first line. With RibbonDuration 0.5,
        // CanvasGroupDuration 0.3 and no delay, it waits another 0.2 s; with the defaults of 0.5,
        // 0.5 and 0, it adds nothing.
        if (CanvasGroupDuration + RibbonToCanvasDelay < RibbonDuration)
        {
            yield return new WaitForSecondsRealtime(RibbonDuration - CanvasGroupDuration - RibbonToCanvasDelay);
        }

        // Show actual first line, camera will move a bit while user is already reading
        DialogManager.ShowStep();
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);

        if (!DidChangeStateComeFromInside) // Because of "DialogDone()" which will use hide anim -----------
        {
            // Reached when the state was left without HideCRT. Any running show or hide is stopped
            // and every visual, including the camera, is reset instantly.
            StopCoroutine("ShowCRT");
            StopCoroutine("HideCRT");

            DialogManager.Cleanup();

            CanvasGroupTween.SetToStartInstant();

            ShowRibbons(false, true);

            ActiveObject.SetActive(false);

            ShowPlayerUIs(true, true);
            CameraManager.Instance.StopCustomPositionInstant(DidUseCameraPosition);
        }

        // Time resumes on every exit, whichever path led here.
        Time.timeScale = 1;

        // Cleared so that a later entry without new data takes the error path instead of replaying
        // this dialog.
        PreSetDialogDataToShow = null;
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        // Accept or a left mouse click advances the dialog. Cancel skips to the end only when
        // StoryDialogDataManager allows it.
        if (InputManager.GetButtonDown(ContextAction.Accept) || Input.GetMouseButtonDown(0))
        {
            DialogManager.NextStep();
        }

        if (StoryDialogDataManager.Instance.AllowCancellingDialog && InputManager.GetButtonDown(ContextAction.Cancel))
        {
            DialogManager.SkipAllAndFinishInstant();
        }
    }

    public void ShowDialog(StoryDialogData dialogData,Vector3 customCameraPosition)
    {
        // A request made while the dialog is already showing is logged and dropped; requests do
        // not queue.
        if (GameLogic.Instance.CurrentState != this)
        {
            // The player ID is set to -1 so that it does not take precedence over the custom point
            // in ShowCRT.
            RelevantPlayerID = -1;
            UseCustomPosition = true;
            CustomPosition = customCameraPosition;
            PreSetDialogDataToShow = dialogData;
            GameLogic.Instance.ChangeState(this);
        }
        else
        {
            Debug.LogError("Denying to show dialog data \"" + dialogData.name + "\" - already in dialog state!", gameObject);
        }
    }

    public void ShowDialog(StoryDialogData dialogData, int relevantPlayerId = -1)
    {
        if (GameLogic.Instance.CurrentState != this)
        {
            // UseCustomPosition is cleared so that a point left over from an earlier call is not
            // used.
            RelevantPlayerID = relevantPlayerId;
            UseCustomPosition = false;
            PreSetDialogDataToShow = dialogData;
            GameLogic.Instance.ChangeState(this);

        }
        else
        {
            Debug.LogError("Denying to show dialog data \""+ dialogData.name  + "\" - already in dialog state!", gameObject);
        }
    }

    /// <summary>
    /// InterruptAndStay stops the game for the dialog and keeps it until it is read through, as
    /// every dialog of this state does.
    /// </summary>
    public void ShowDialog(StoryDialogData dialogData, StoryDialogFlowType flowType)
    {
        ShowDialog(dialogData);
    }

    public void ShowDialog(StoryDialogDataRuntime runtimeDialogData)
    {
        // One ScriptableObject instance is created on first use and reused for every runtime
        // dialog. OnDestroy destroys it.
        if (_runtimeDataSOInstance == null)
        {
            _runtimeDataSOInstance = ScriptableObject.CreateInstance<StoryDialogData>();
        }
        // The runtime ID becomes the object's name, which the already-in-dialog error log prints.
        _runtimeDataSOInstance.name = runtimeDialogData.ID;
        _runtimeDataSOInstance.DialogLineList = runtimeDialogData.DialogLineList;

        ShowDialog(_runtimeDataSOInstance);
    }

    void OnDestroy()
    {
        if (_runtimeDataSOInstance != null)
        {
            Destroy(_runtimeDataSOInstance);
            _runtimeDataSOInstance = null;
        }
    }

    public void DialogDone()
    {
        StartCoroutine("HideCRT");
    }

    IEnumerator HideCRT()
    {
        // Speakers and the canvas fade out together, and the wait covers whichever of the two
        // takes longer.
        DialogManager.SpeakerManager.ClearSpeakersTimed(null);

        CanvasGroupTween.StartTweenReverse();

        yield return new WaitForSecondsRealtime(Mathf.Max(StoryDialogDataManager.Instance.SpeakerImageAppearTime, CanvasGroupDuration));

        DialogManager.Cleanup();

        ShowRibbons(false, false);

        // The ribbons slide out fully before the dialog UI is deactivated.
        yield return new WaitForSecondsRealtime(RibbonDuration);

        ActiveObject.SetActive(false);

        ShowPlayerUIs(true, false);
        if (DidUseCameraPosition)
        {
            // Uses the distance stored by ShowCRT, so the return is timed by the outgoing distance
            // divided by the hide speed.
            float returnTime = UsedDistance / HideCameraTweenSpeed;

            CameraManager.Instance.ReturnFromCustomPosition(returnTime, true);

            yield return new WaitForSecondsRealtime(Mathf.Max(PlayerUITweenDuration, returnTime));
        }
        else
        {
            yield return new WaitForSecondsRealtime(PlayerUITweenDuration);
        }

        // Ends the camera's custom-position mode outright once the timed return has had its time.
        CameraManager.Instance.StopCustomPositionInstant(DidUseCameraPosition);

        // Set before ExitState because OnStateEnd runs inside that state change and must skip the
        // instant reset.
        DidChangeStateComeFromInside = true;
        ExitState();
    }
}
