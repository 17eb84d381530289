/*
 * Lets each connected gamepad claim a player slot before a multiplayer run starts. Each time the
 * state starts, every slot's binding is reset to -1, one slot per connected gamepad is marked
 * Waiting, and joystick connect and disconnect events are listened to. StateUpdate polls input
 * each frame: a Fire press binds an unbound device to the first Waiting slot, and a Cancel press
 * either frees a bound slot or leaves to the menu. Continue is enabled only while at least two
 * slots are bound, and pressing it hands every bound device to PlayerReferenceManager and loads
 * the lobby scene. When the state ends, every slot is reset to Unavailable and the listeners are
 * removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameStateMultiplayerRegister : BackableGameState
{
	public GameObject ActiveObject;
	
	public Button ButtonContinue;
	public Button ButtonBack;

	/// <summary>
	/// Indexed by player number, each entry holds the joystick id bound to that slot, or -1 when
	/// the slot is free; counting the entries that are not -1 decides whether Continue is enabled.
	/// </summary>
	private int[] _playerDeviceBinding;

	public List<PlayerRegisterUIGroup> PlayerRegisterUIGroups;


	private void Awake()
	{
		ButtonContinue.onClick.AddListener(Continue);
		ButtonBack.onClick.AddListener(CustomBack);

		ActiveObject.SetActive(false);
	}

	/// <summary>
	/// Each Registered group's device is looked up by the group's PlayerNumber, while the list
	/// index i is passed as the third argument.
	/// </summary>
	private void Continue()
	{
		// Players are added in list order and any slot not registered is skipped, so a registered
		// slot after a gap is still added.
		for(int i = 0; i < PlayerRegisterUIGroups.Count; i++)
		{
			if(PlayerRegisterUIGroups[i].CurrentState == PlayerRegisterUIGroup.State.Registered)
			{
				Debug.Log("Adding player " + PlayerRegisterUIGroups[i].PlayerNumber + " with control joystick " + _playerDeviceBinding[PlayerRegisterUIGroups[i].PlayerNumber]);

				PlayerReferenceManager.Instance.AddPlayer(_playerDeviceBinding[PlayerRegisterUIGroups[i].PlayerNumber], null, i);
			}
		}

		SceneDataManager.Instance.GoToLobbyScene();
	}

	/// <summary>
	/// Left empty, so a call to Back does nothing here; this screen is left through CustomBack,
	/// from the back button or from a Cancel press by an unbound device.
	/// </summary>
	protected override void Back()
	{
	}

	private void CustomBack()
	{
		GameLogic.Instance.ChangeState<GameStateMenu>();
	}

	public override void OnStateStart(AbstractMachineState lastState)
	{
		base.OnStateStart(lastState);

		// Rebuilt on every start so that bindings from an earlier visit are dropped; the array
		// always has four entries.
		_playerDeviceBinding = new int[] { -1, -1, -1, -1 };
		ButtonContinue.interactable = false;

		// These are paired with the RemoveListener calls in OnStateEnd, so the handlers only run
		// while this state is active.
		InputManager.OnJoystickConnected.AddListener(UpdateDisplayConnected);
		InputManager.OnJoystickDisconnected.AddListener(UpdateDisplayDisconnected);

		SetupDisplay();
		ActiveObject.SetActive(true);
	}

	public override void OnStateEnd(AbstractMachineState nextState)
	{
		base.OnStateEnd(nextState);
		
		for(int i = 0; i < PlayerRegisterUIGroups.Count; i++)
		{
			PlayerRegisterUIGroups[i].CurrentState = PlayerRegisterUIGroup.State.Unavailable;
		}

		InputManager.OnJoystickConnected.RemoveListener(UpdateDisplayConnected);
		InputManager.OnJoystickDisconnected.RemoveListener(UpdateDisplayDisconnected);

		ActiveObject.SetActive(false);
	}

	/// <summary>
	/// The first N groups become Waiting and the rest Unavailable, where N is the gamepad count;
	/// for example, 3 gamepads and 4 groups give slots 0 to 2 Waiting and slot 3 Unavailable.
	/// </summary>
	private void SetupDisplay()
	{
		int availableGamepads = InputManager.GamepadCount;

		for(int i = 0; i < PlayerRegisterUIGroups.Count; i++)
		{
			if(availableGamepads > 0)
			{
				PlayerRegisterUIGroups[i].PlayerNumber = i;
				PlayerRegisterUIGroups[i].CurrentState = PlayerRegisterUIGroup.State.Waiting;
				availableGamepads --;
			}
			else
			{
				PlayerRegisterUIGroups[i].PlayerNumber = i;
				PlayerRegisterUIGroups[i].CurrentState = PlayerRegisterUIGroup.State.Unavailable;
			}
		}
	}

	/// <summary>
	/// Walks the first GamepadCount groups, promoting Unavailable ones to Waiting and leaving
	/// Waiting or Registered groups as they are.
	/// </summary>
	private void UpdateDisplayConnected(int joystickChanged)
	{
		int availableGamepads = InputManager.GamepadCount;

		for(int i = 0; i < PlayerRegisterUIGroups.Count; i++)
		{
			if(availableGamepads <= 0)
			{
				break;
			}
			if(PlayerRegisterUIGroups[i].CurrentState == PlayerRegisterUIGroup.State.Unavailable)
			{
				PlayerRegisterUIGroups[i].PlayerNumber = i;
				PlayerRegisterUIGroups[i].CurrentState = PlayerRegisterUIGroup.State.Waiting;
			}
			availableGamepads --;
		}
	}

	private void UpdateDisplayDisconnected(int joystickChanged)
	{
		int availableGamepads = InputManager.GamepadCount;
		Debug.Log(availableGamepads);

		// Fewer than two gamepads can never reach the two bound slots that Continue needs, so the
		// state returns to the menu.
		if(availableGamepads < 2)
		{
			CustomBack();
		}

		// The slot bound to the lost joystick is freed and marked Unavailable rather than Waiting,
		// because its device is gone.
		for(int i = 0; i < PlayerRegisterUIGroups.Count; i++)
		{
			if(_playerDeviceBinding[i] == joystickChanged)
			{
				_playerDeviceBinding[i] = -1;
				PlayerRegisterUIGroups[i].CurrentState = PlayerRegisterUIGroup.State.Unavailable;
				break;
			}
		}

		// The count is redone only while Continue is enabled; if it drops below two, Continue is
		// disabled and selection moves to Back so focus does not rest on a disabled button.
		if(ButtonContinue.interactable)
		{
			int registeredCount = 0;
			for(int i = 0; i < _playerDeviceBinding.Length; i++)
			{
				if(_playerDeviceBinding[i] != -1)
				{
					registeredCount ++;
				}
			}

			if(registeredCount < 2)
			{
				ButtonContinue.interactable = false;
				UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ButtonBack.gameObject);
			}
		}
	}

	public override void StateUpdate()
	{
		base.StateUpdate();

		// Fire is checked first; Cancel is only read in a frame where no device pressed Fire.
		int joystick = InputManager.GetDeviceButtonDown(ContextAction.Fire);

		if(joystick != -1)
		{
			// Check if the joystick has already been bound to a player
			bool alreadyRegistered = GetPlayerForDevice(joystick) != -1;

			// A press from an already bound device is ignored; otherwise the first Waiting slot in
			// list order takes the device, and if no slot is Waiting the press has no effect.
			if(!alreadyRegistered)
			{
				for(int i = 0; i < PlayerRegisterUIGroups.Count; i++)
				{
					if(PlayerRegisterUIGroups[i].CurrentState == PlayerRegisterUIGroup.State.Waiting)
					{
						PlayerRegisterUIGroups[i].CurrentState = PlayerRegisterUIGroup.State.Registered;
						_playerDeviceBinding[PlayerRegisterUIGroups[i].PlayerNumber] = joystick;

						// For example, when a second device registers, the count reaches 2,
						// Continue becomes interactable, and it is selected.
						if(!ButtonContinue.interactable)
						{
							int registeredCount = 0;
							for(int j = 0; j < _playerDeviceBinding.Length; j++)
							{
								if(_playerDeviceBinding[j] != -1)
								{
									registeredCount ++;
								}
							}

							if(registeredCount >= 2)
							{
								ButtonContinue.interactable = true;
								UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ButtonContinue.gameObject);
							}
						}
						break;
					}
				}
			}
		}
		else
		{
			joystick = InputManager.GetDeviceButtonDown(ContextAction.Cancel);

			if(joystick != -1)
			{
				// Check if the joystick has already been bound to a player
				int player = GetPlayerForDevice(joystick);

				// A bound device that cancels puts its slot back to Waiting so it can be claimed
				// again; a Cancel from an unbound device leaves the screen.
				if(player != -1)
				{
					for(int i = 0; i < PlayerRegisterUIGroups.Count; i++)
					{
						if(PlayerRegisterUIGroups[i].PlayerNumber == player)
						{
							PlayerRegisterUIGroups[i].CurrentState = PlayerRegisterUIGroup.State.Waiting;

							_playerDeviceBinding[PlayerRegisterUIGroups[i].PlayerNumber] = -1;

							// Update the button continue value
							if(ButtonContinue.interactable)
							{
								int registeredCount = 0;
								for(int j = 0; j < _playerDeviceBinding.Length; j++)
								{
									if(_playerDeviceBinding[j] != -1)
									{
										registeredCount ++;
									}
								}

								if(registeredCount < 2)
								{
									ButtonContinue.interactable = false;
									UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(ButtonBack.gameObject);
								}
							}
							break;
						}
					}
				}
				else
				{
					CustomBack();
				}
			}
		}
	}

	/// <summary>
	/// A linear search that returns the first slot index bound to the device, or -1 when no slot
	/// holds it.
	/// </summary>
	public int GetPlayerForDevice(int device)
	{
		for(int i = 0; i < _playerDeviceBinding.Length; i++)
		{
			if(_playerDeviceBinding[i] == device)
			{
				return i;
			}
		}

		return -1;
	}
}
