/// <summary>
/// Lobby game state that updates LobbySpaceStationManager each frame when one exists. Navigation
/// requests are routed to SceneDataManager. Back opens the pause state, but pausing is refused with
/// an error log while the current substate is pre-travel or travelling, so a pause cannot interrupt
/// travel.
/// </summary>
public class GameStateLobby : AbstractGameStateSubstates
{
	#region Instance

	public GameStateLobby()
	{}

	#endregion

	#region AbstractStateFunctions

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);
	}

	public override void StateUpdate()
	{
		base.StateUpdate();

		if (LobbySpaceStationManager.Instance != null)
			LobbySpaceStationManager.Instance.ManualUpdate();
	}

	#endregion

	#region Navigation

	public void GoToCustomScene(string sceneName)
	{
		SceneDataManager.Instance.GoToCustomScene(sceneName);
	}

	public void GoToTutorialScene()
	{
		SceneDataManager.Instance.GoToTutorialScene();
	}

	public void GoToGameplayState()
	{
		SceneDataManager.Instance.GoToGameplayScene();
	}

	public void GoToMainMenuState()
	{
		SceneDataManager.Instance.GoToMenuScene();
	}

	protected override void Back()
	{
		GoToPausedState();
	}

	public void GoToPausedState()
	{
		if (CurrentState is PreTravelLobbySubstate || CurrentState is TravellingLobbySubstate)
		{
			UnityEngine.Debug.LogError("Attempted to pause while in travel");
			return;
		}

		GameLogic.Instance.ChangeState<GameStatePaused>();
	}

	#endregion
}
