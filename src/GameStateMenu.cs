/*
 * Main menu state that wires its buttons in Awake and shows its UI root only while the state is
 * active. Exit and progress reset go through confirmation dialogs whose Yes callbacks are set in
 * Awake. Multiplayer needs at least two gamepads; otherwise a dialog's Ok returns to this menu.
 * Entering the menu unbinds and removes all players, and the first exit destroys the splash screen
 * state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameStateMenu : BackableGameState
{
	#region Instance

	public GameObject ActiveObject;

	public Button ButtonSinglePlayer;
	public Button ButtonMultiPlayer;
	public Button ButtonSettings;
	public Button ButtonStatistics;
	public Button ButtonResetProgress;
	public Button ButtonExit;

	public Text VersionText;
	public Text DeviceText;

	public GameStateDialog.ConfirmationDialogueData ExitConfirmationData =
		new GameStateDialog.ConfirmationDialogueData
		{
			Text = "Are you sure you want to quit Last Encounter?",
			YesOption = "Yes",
			NoOption = "No"
		};

	public GameStateDialog.ConfirmationDialogueData ResetProgressData = new GameStateDialog.ConfirmationDialogueData
	{
		Text = "Are you sure you want to reset all progress?",
		YesOption = "Yes",
		NoOption = "No"
	};

	/// <summary>
	/// Callback is set in Awake because it must refer to this instance; it returns to the menu
	/// state.
	/// </summary>
	private GameStateDialog.ButtonData COOPDeniedData = new GameStateDialog.ButtonData
	{
		Text = "Ok",
		Callback = null
	};

	private bool _removedSplashState = false;
	
	#endregion

	private void Awake()
	{
		ExitConfirmationData.OnYes = Quit;
		ResetProgressData.OnYes = ResetProgress;

		COOPDeniedData.Callback = () => { GameLogic.Instance.ChangeState(this); };

		ButtonSinglePlayer.onClick.AddListener(StartSingleplayer);
		ButtonMultiPlayer.onClick.AddListener(StartMultiplayer);
		ButtonExit.onClick.AddListener(OpenExitConfirmation);
		
		// These three buttons are optional and wired only when assigned; the other three must be
		// assigned.
		if (ButtonSettings)
			ButtonSettings.onClick.AddListener(OpenSettings);
		if (ButtonResetProgress)
			ButtonResetProgress.onClick.AddListener(ResetProgressOnClick);
		if (ButtonStatistics)
			ButtonStatistics.onClick.AddListener(OpenStatistics);

		DeviceText.text = "Device " + SystemInfo.deviceUniqueIdentifier;
		VersionText.text = StartingGlobalProgression.Instance.GameVersion;

		ActiveObject.SetActive(false);
	}

	#region Navigation

	protected override void Back()
	{
		OpenExitConfirmation();
	}

	private void OpenExitConfirmation()
	{
		GameStateDialog.OpenConfirmationDialog(this, ExitConfirmationData);
	}

	private void Quit()
	{
		Application.Quit();
	}

	private void ResetProgressOnClick()
	{
		GameStateDialog.OpenConfirmationDialog(this, ResetProgressData);
	}

	private void ResetProgress()
	{
		AccountReferenceManager.Instance.GlobalProgressionManager.ResetProgression();
		GameLogic.Instance.ChangeState<GameStateMenu>();
	}

	private void StartSingleplayer()
	{
		int padIndex = (EventSystem.current.currentInputModule as CustomInputModule).LastGamepadSubmitPressed;
		if (padIndex < 0)
			padIndex = 0;

		SceneDataManager.Instance.GoToLobbyScene();
	}

	private void StartMultiplayer()
	{
		// Fewer than two gamepads opens a dialog instead of the registration state.
		if (InputManager.GamepadCount < 2)
		{
			GameStateDialog.OpenDialog("Not enough controllers connected!", 0, COOPDeniedData);
		}
		else
		{
			GameLogic.Instance.ChangeState<GameStateMultiplayerRegister>();
		}
	}
	
	private void OpenSettings()
	{
		GameLogic.Instance.ChangeState<GameStateSettings>();
	}
	
	private void OpenStatistics()
	{
		GameLogic.Instance.ChangeState<GameStateStatistics>();
	}

	#endregion

	#region AbstractStateFunctions

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		ActiveObject.SetActive(true);

		// Bindings and players from any earlier session are dropped each time the menu opens.
		InputManager.UnbindAllPlayers();
		PlayerReferenceManager.Instance.RemovePlayers();
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);

		ActiveObject.SetActive(false);

		// On the first exit from the menu, the splash screen state is removed from GameLogic and
		// destroyed; the flag stops later exits from looking it up again.
		if (!_removedSplashState)
		{
			GameStateSplashScreen state = GameLogic.Instance.GetState<GameStateSplashScreen>();
			GameLogic.Instance.RemoveStateReferences(state);
			Destroy(state.gameObject);
			_removedSplashState = true;
		}
	}

	#endregion
}
