using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class GameStateSettings : UIGameStateSubstates
{
	[Header("Game State Settings")]
	public GameObject ActiveObject;
	private AbstractMachineState _lastGameState;

	protected override void CustomBack()
	{
		GameLogic.Instance.ChangeState(_lastGameState);
	}

	protected override void Awake()
	{
		base.Awake();
		ActiveObject.SetActive(false);
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		// Remembered so Back returns to whichever state opened settings; a dialog that settings
		// opened itself is not that state.
		if (!(lastState is GameStateDialog && ((GameStateDialog)lastState).LastState == this))
			_lastGameState = lastState;

		ActiveObject.SetActive(true);

		base.PostStateStart();
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);
		ActiveObject.SetActive(false);
	}
}
