using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

/// <summary>
/// Manages the playing state and its substates.
/// </summary>
// ReSharper disable once CheckNamespace
// ReSharper disable once ClassNeverInstantiated.Global
public class GameStatePlaying : AbstractGameStateSubstates
{
	[Header("GameStatePlaying")]
	public GameObject ActiveObject;

	protected override void Awake()
	{
		base.Awake();

		if (GameStateDataManager.Instance.UseApplicationManager)
		{
			ApplicationManager.Instance.OnApplicationFocusChange.AddListener(OnApplicationFocusChangeListener);
		}

		ActiveObject.SetActive(false);
	}

	/// <summary>
	/// If the base kept a different substate, false is returned and the UI is not set up.
	/// </summary>
	public override bool ChangeState(BaseGameSubstate newState)
	{
		bool stateChanged = base.ChangeState(newState);
		if (newState != CurrentState)
		{
			return false;
		}

		if (stateChanged)
		{
			_abstractData = newState.AbstractUIData;
			CommonUIManager.Instance.Setup(_abstractData);
		}

		return stateChanged;
	}

	private void OnApplicationFocusChangeListener(bool focus)
	{
		// Losing focus pauses only while this is the active state.
		if (!focus && GameLogic.Instance.CurrentState == this)
		{
			GameLogic.Instance.ChangeState<GameStatePaused>();
		}
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		// Shown and UI data taken before the base start, which may depend on them.
		ActiveObject.SetActive(true);

		_abstractData = CurrentState.AbstractUIData;

		//abstract OnStateStart
		base.OnStateStart(lastState);

		// A fresh run starts only after loading or with no prior state; resuming from pause just
		// unpauses it.
		if (GameStateLoading.CameFromOrIsLoading(lastState))//if the laststate is null (such as starting in the editor) or if we loaded whilst game was running (timescale=0)
		{
			RunManager.StartRun();
			//You need to call Run Manager prior to this because the game state initialized can rely on a seed to be set
			LobbyArmoryManager.NextSeed();
		}
		else
		{
			RunManager.SetRunPause(false);
		}
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		ActiveObject.SetActive(false);

		//abstract OnStateEnd
		base.OnStateEnd(nextState);
	}

	//Works like this because this could be called externally
	public void GoToPausedState()
	{
		GameLogic.Instance.ChangeState<GameStatePaused>();
	}
}
