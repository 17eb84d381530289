/*
 * Shows the statistics screen and remembers whichever state opened it, so CustomBack returns
 * there. ActiveObject is hidden in Awake and on state end, and shown on start before
 * PostStateStart.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStateStatistics : UIGameStateSubstates
{
	[Header("Game State Settings")]
	public GameObject ActiveObject;

	private AbstractMachineState _lastGameState;

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		_lastGameState = lastState;

		ActiveObject.SetActive(true);

		base.PostStateStart();
	}

	protected override void CustomBack()
	{
		GameLogic.Instance.ChangeState(_lastGameState);
	}

	protected override void Awake()
	{
		base.Awake();
		ActiveObject.SetActive(false);
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);
		ActiveObject.SetActive(false);
	}
}
