using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers a splash screen where all initializations occur that are required before the game starts.
/// </summary>
public class GameStateSplashScreen : GameState
{
	public GameObject ActiveObject;
	public Text AnyKeyText;

	public string ConsoleText = "any button";
	public string PCText = "any key";
	
	/// <summary>
	/// Runs once; asking for the menu state here makes sure it is loaded before use.
	/// </summary>
	private void Start()
	{
		AnyKeyText.text = PCText;

		//If no splash screen, you can use it for GameolgicAwake; that is, all initializations that need to occur at the beginning
		GameLogic.Instance.GetState<GameStateMenu>();//used to load

		SaveLoadManager.Initialize();

		#region STEAM ACHIEVEMENTS
		//set up the achievements
		AchievementsRuntimeManager.AttemptToInitialize();
		#endregion
	}

	/// <summary>
	/// Hidden on each enable until OnStateStart shows it.
	/// </summary>
	private void OnEnable()
	{
		ActiveObject.SetActive(false);
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		ActiveObject.SetActive(true);
	}

	public override void StateUpdate()
	{
		base.StateUpdate();

		// Any input on any device leaves the splash screen.
		if(AInput.AnyDown())
		{
			GameLogic.Instance.ChangeState<GameStateMenu>();
		}
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);

		ActiveObject.SetActive(false);
	}
}
