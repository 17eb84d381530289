/*
 * Runs the pause menu. On start it freezes time, pauses the run, hides the lobby exit while in the
 * lobby scene, shows the UI, and rebuilds navigation one frame later. It remembers the previous
 * state only if that state was Playing or Lobby, so Resume returns there even after settings or
 * dialogs were opened from the pause menu. The buttons open confirmation dialogs for the main
 * menu, the lobby or removing a player, open settings, or restart. On end, time scale is restored
 * only when going back to Playing or Lobby; when leaving for Loading, the UI stays up until the
 * loading state's fade-in event hides it.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Manages the PauseMenu UI and transitions.
/// </summary>
// ReSharper disable once CheckNamespace
public class GameStatePaused : BackableGameState
{
	[Header("Game State Paused")]
	public GameObject ActiveObject;

	[Header("UI")]
	public Button ButtonResume;
	public Button ButtonRestart;
	public Button ButtonRemovePlayer;
	public Button ButtonExitToLobby;
	public Button ButtonExitToMenu;
	public Button ButtonSettings;
	
	/// <summary>
	/// Updated only from Playing or Lobby, so returning from settings or a dialog opened here does
	/// not overwrite it.
	/// </summary>
	private AbstractMachineState _lastState;

	/// <summary>
	/// Set when the state ends into Loading, and cleared by the fade-in listener once it hides the
	/// UI.
	/// </summary>
	private bool _shouldDeactivateOnSceneChange;

	[Header("Key Info")]
	public UINavigationGroup NavGroup;
	public Canvas PauseMenuCollectedItemsInfoUICanvas;
	public Text KeyCountUIText;
	public Text MoneyUIText;

	[Header("Content")]
	public bool UseNewlineBeforeCreditsLoseText = true;
	public string CreditsLoseTextPrefix = "You will lose ";
	public string CreditsLoseTextSuffix = " credits!";

	/// <summary>
	/// OnYes is not set here but assigned in Awake.
	/// </summary>
	public GameStateDialog.ConfirmationDialogueData MainMenuConfirmation = new GameStateDialog.ConfirmationDialogueData
	{
		Text = "Are you sure you want to go to the main menu?",
		YesOption = "Yes",
		NoOption = "No"
	};
	public GameStateDialog.ConfirmationDialogueData LobbyConfirmation = new GameStateDialog.ConfirmationDialogueData
	{
		Text = "Are you sure you want to end the run?",
		YesOption = "Yes",
		NoOption = "No"
	};

	/// <summary>
	/// The suffix is set only when credits would be lost and the scene is a gameplay scene; for
	/// example, a loss of 25 with the default fields gives a newline followed by "You will lose 25
	/// credits!". Otherwise the suffix is cleared, so text from an earlier call does not remain.
	/// </summary>
	public void PrepareTextForConfirmation(ref GameStateDialog.ConfirmationDialogueData dialogData)
	{
		int creditsLostAmount = PlayerReferenceManager.Instance.SharedPlayerCreditsManager.GetCreditsLostAmount();
		if (creditsLostAmount > 0 && SceneDataManager.Instance.IsGameplayScene())
		{
			dialogData.VariableTextSuffix = (UseNewlineBeforeCreditsLoseText ? Environment.NewLine : string.Empty) + CreditsLoseTextPrefix + creditsLostAmount + CreditsLoseTextSuffix;
		}
		else
		{
			dialogData.VariableTextSuffix = string.Empty;
		}
	}

	/// <summary>
	/// Each button is null-checked, so any that is not assigned is skipped.
	/// </summary>
	private void Awake()
	{
		// It is important to initialize the buttons within the awake.
		if (ButtonResume)
		{
			ButtonResume.onClick.AddListener(Back);
		}

		if (ButtonRestart)
		{
			ButtonRestart.onClick.AddListener(ReloadPlayScene);
		}
		
		if(ButtonExitToLobby)
		{
			ButtonExitToLobby.onClick.AddListener(OpenLobbyStateDialog);
		}
		
		if (ButtonExitToMenu)
		{
			ButtonExitToMenu.onClick.AddListener(OpenMainMenuDialog);
		}

		if (ButtonSettings)
		{
			ButtonSettings.onClick.AddListener(OpenSettings);
		}

		if (ButtonRemovePlayer)
		{
			ButtonRemovePlayer.onClick.AddListener(RemovePlayerPressed);
		}

		MainMenuConfirmation.OnYes = GoToMainMenuState;
		LobbyConfirmation.OnYes = GoToLobbyState;


		ActiveObject.SetActive(false);

		// Subscribed once in Awake, so the listener is in place whether or not the pause state is
		// currently active.
		GameStateLoading loadingState = GameLogic.Instance.GetState<GameStateLoading>();
		loadingState.OnStartingFadeInDone.AddListener(OnStartingFadeInDoneListener);
	}

	private void OnStartingFadeInDoneListener()
	{
		if(_shouldDeactivateOnSceneChange)
		{
			_shouldDeactivateOnSceneChange = false;
			ActiveObject.SetActive(false);
		}
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		// Time scale 0 stops scaled time; OnStateEnd restores it only for Playing or Lobby, so it
		// stays 0 while settings or dialogs are open.
		Time.timeScale = 0.0f;
		RunManager.SetRunPause(true);

		ButtonExitToLobby.gameObject.SetActive(!SceneDataManager.Instance.IsLobbyScene());

		//enable the pause state
		ActiveObject.SetActive(true);

		if (lastState != null)
		{
			if (lastState is GameStatePlaying || lastState is GameStateLobby)
			{
				_lastState = lastState;
			}
		}

		// Runs one frame later, after ActiveObject has been activated, before the navigation group
		// is collected.
		StartCoroutine(CollectAndBake());
	}

	private IEnumerator CollectAndBake()
	{
		yield return null;
		if (NavGroup != null)
		{
			NavGroup.CollectAndBake();
		}
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);

		if(nextState is GameStatePlaying || nextState is GameStateLobby)
		{
			Time.timeScale = 1.0f;
		}

		//Disable the pause state
		if (nextState is GameStateLoading)
		{
			// Hiding is deferred to OnStartingFadeInDoneListener instead of happening now.
			_shouldDeactivateOnSceneChange = true;
		}
		else
		{
			ActiveObject.SetActive(false);
		}
	}

	/// <summary>
	/// Finds the player id whose gamepad pressed submit last. A negative joystick is treated as 0,
	/// and an entry with no gamepad matches joystick 0; if nothing matches, pid stays -1.
	/// </summary>
	private void RemovePlayerPressed()
	{
		int joystick = (EventSystem.current.currentInputModule as CustomInputModule).LastGamepadSubmitPressed;

		if(joystick < 0)
		{
			joystick = 0;
		}

		Dictionary<int, AbstractGamepad> playerGamepads = InputManager.GetPlayerControllers();

		int pid = -1;

		foreach(KeyValuePair<int, AbstractGamepad> kvp in playerGamepads)
		{
			if(kvp.Value == null && joystick == 0)
			{
				pid = kvp.Key;
				break;
			}

			if(kvp.Value != null && kvp.Value.JoystickNumber == joystick)
			{
				pid = kvp.Key;
				break;
			}
		}

		GameStateDialog.OpenConfirmationDialog(this, new GameStateDialog.ConfirmationDialogueData()
		{
			Text = "Are you sure you want to remove Player " + (pid + 1) + " from the game?",
			YesOption = "Yes",
			NoOption = "No",
			OnYes = () =>
			{
				// KickPlayer takes a position in the active list, not a player id.
				int index = 0;
				while (PlayerReferenceManager.Instance.GetActivePlayerDataAtIndex(index).PlayerID != pid) ++index;
				PlayerReferenceManager.Instance.KickPlayer(index);
				// After the player is kicked, control returns to this pause state.
				GameLogic.Instance.ChangeState(this);
			}
		});
	}

	
	private void OpenSettings()
	{
		GameLogic.Instance.ChangeState<GameStateSettings>();
	}

	protected override void Back()
	{
		GameLogic.Instance.ChangeState(_lastState);
	}

	//quit and go to actual start!!
	private void ReloadPlayScene()
	{
		// The run is ended as Quit before the gameplay scene is loaded again.
		RunManager.EndRun(RunManager.RunResult.Quit);
		SceneDataManager.Instance.GoToGameplayScene();
	}

	/**
		Resumes the current scene.
	*/
	private void GoToPlayState()
	{
		GameLogic.Instance.ChangeState<GameStatePlaying>();
	}

	private void OpenLobbyStateDialog()
	{
		PrepareTextForConfirmation(ref LobbyConfirmation);
		GameStateDialog.OpenConfirmationDialog(this, LobbyConfirmation);
	}

	public void GoToLobbyState()
	{
		RunManager.EndRun(RunManager.RunResult.Quit);
		SceneDataManager.Instance.GoToLobbyScene();
	}

	/**
		Responsible for invoking the dialog when playing or in pause state.
		Called from the UI Button "MainMenu"
	*/
	private void OpenMainMenuDialog()
	{
		PrepareTextForConfirmation(ref MainMenuConfirmation);
		GameStateDialog.OpenConfirmationDialog(this, MainMenuConfirmation);
	}
	
	//Goes to the Main Menu, no questions asked!
	public void GoToMainMenuState()
	{
		// A run is only ended if one is active; in the lobby scene an error is logged, but the run
		// is still ended.
		if (RunManager.IsInRun)
		{
			if (SceneDataManager.Instance.IsLobbyScene())
			{
				Debug.LogError("Losing money in lobby scene");
			}
			RunManager.EndRun(RunManager.RunResult.Quit);
		}
		SceneDataManager.Instance.GoToMenuScene();
	}
}
