/*
 * Pauses the game while a controller is disconnected. It shows one register widget per active
 * player, marked Registered when that player's input is connected and Waiting otherwise. It
 * remembers which state to resume, ignoring returns from its own confirmation dialog.
 * BackToLastState resumes that state only when the current state is this one or a dialog opened
 * from a disconnect state. The exit-to-menu button opens a GameStateDialog confirmation whose Yes
 * loads the menu scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameStateControllerDisconnected : GameState
{
    [HeaderAttribute("Controller Disconnected State Properties")]
    public GameObject ActiveObject;

    public Button ButtonContinueGame;
    public Button ButtonExitToMenu;

    public PlayerRegisterUIGroup[] PlayerRegisterUIGroups;

    private AbstractMachineState _lastState;
    public AbstractMachineState LastState => _lastState;
    public AbstractMachineState OverrideNextGameState;
    
    /// <summary>
    /// GameStatePaused rewrites this text before each opening. OnYes is wired in Awake because a
    /// field initializer cannot reference an instance method.
    /// </summary>
    public GameStateDialog.ConfirmationDialogueData MainMenuConfirmation = new GameStateDialog.ConfirmationDialogueData
    {
        Text = "Are you sure you want to go to the main menu?", YesOption = "Yes", NoOption = "No"
    };
    
    private void Awake()
    {
        if (ButtonContinueGame)
            ButtonContinueGame.onClick.AddListener(Back);
        if (ButtonExitToMenu)
            ButtonExitToMenu.onClick.AddListener(OpenMainMenuDialog);

        if (ActiveObject != null)
            ActiveObject.SetActive(false);

        MainMenuConfirmation.OnYes = GoToMainMenuState;
    }

    private void OpenMainMenuDialog()
    {
        GameLogic.Instance.GetState<GameStatePaused>().PrepareTextForConfirmation(ref MainMenuConfirmation);
        GameStateDialog.OpenConfirmationDialog(this, MainMenuConfirmation);
    }
    
    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);

        if (ActiveObject != null)
            ActiveObject.SetActive(true);

        // Coming back from a dialog this state opened keeps the original target. For example,
        // Playing, then this state, then the dialog, then No back here leaves _lastState as
        // Playing.
        if (lastState is GameStateDialog)
        {
            GameStateDialog casted = (lastState as GameStateDialog);
            if (casted.LastState != this)
            {
                _lastState = lastState;
            }
        }
        else
        {
            _lastState = lastState;
        }
        
        Time.timeScale = 0f;
        // All widgets are hidden and then only active players' widgets are shown. PlayerID indexes
        // the array directly, so it must stay below PlayerRegisterUIGroups.Length.
        for (int i = 0; i < PlayerRegisterUIGroups.Length; i++)
        {
            PlayerRegisterUIGroups[i].gameObject.SetActive(false);
        }
        PlayerReferenceManager.Instance.ForeachActivePlayer(current =>
        {
            PlayerRegisterUIGroups[current.PlayerID].gameObject.SetActive(true);
        });
        RefreshStates();
    }

    /// <summary>
    /// This can be called again while the panel is open to update each active player's widget from
    /// its current input connection.
    /// </summary>
    public void RefreshStates()
    {
        PlayerReferenceManager.Instance.ForeachActivePlayer(current =>
        {
            PlayerRegisterUIGroups[current.PlayerID].CurrentState = 
                current.IsPlayerInputConnected ? PlayerRegisterUIGroup.State.Registered : PlayerRegisterUIGroup.State.Waiting;
        });
    }
    
    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);
        Time.timeScale = 1f;
        ActiveObject.SetActive(false);
    }

    public void BackToLastState()
    {
        // Because && binds tighter than ||, the test reads: current is this state, or current is a
        // dialog whose LastState is a disconnect state.
        if (GameLogic.Instance.CurrentState == this || GameLogic.Instance.CurrentState is GameStateDialog 
            && (GameLogic.Instance.CurrentState as GameStateDialog).LastState is GameStateControllerDisconnected)
        {
            Back();
        }
        else
        {
            Debug.LogError("On joystick reconnect cannot back - we are in " + GameLogic.Instance.CurrentState + " state");
        }
    }

    private void Back()
    {
        // The override is used for one exit and then cleared, falling back to _lastState
        // afterwards.
        AbstractMachineState nextState = (OverrideNextGameState != null) ? OverrideNextGameState : _lastState;
        OverrideNextGameState = null;
        GameLogic.Instance.ChangeState(nextState);
    }
    
    
    private void GoToMainMenuState()
    {
        SceneDataManager.Instance.GoToMenuScene();
    }
}
