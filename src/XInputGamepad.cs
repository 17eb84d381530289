/*
 * Adapts the AbstractGamepad interface to XInput: each query forwards to the XInputTracker
 * singleton with this pad's player index, while vibration goes straight to GamePad. XInputMapper
 * separately reads raw pad state to find the single pad pressing a given input.
 */
using UnityEngine;
using XInputDotNetPure;

public class XInputGamepad : AbstractGamepad
{
	PlayerIndex _xPlayerIndex;

	public override GamepadBindingDisplayTheme DisplayTheme => XInputTracker.Instance.DisplayTheme;

	public XInputGamepad (int joystickNumber)
		: base (joystickNumber)
	{
		// Joystick numbers start at 1 and PlayerIndex at 0, so joystick 1 maps to PlayerIndex.One.
		_xPlayerIndex = (PlayerIndex)(joystickNumber - 1);
	}


	public override GamepadInputType AnyDown ()
	{
		GamepadInputType type;

		// Returns the first type in AllInputTypes order that is down, so that order decides which
		// input wins when several are pressed.
		foreach (var item in GamepadInputTypeHelper.AllInputTypes) {
			type = item;

			if (Down (type)) {
				return type;
			}
		}

		return GamepadInputType.None;
	}

	public override Vector2 Direction (GamepadInputType type)
	{
		return XInputTracker.Instance.GetVectorValue (_xPlayerIndex, type);
	}

	public override bool Down (GamepadInputType type)
	{
		return XInputTracker.Instance.Down (_xPlayerIndex, type);
	}

	public override bool IsPressed (GamepadInputType type)
	{
		return XInputTracker.Instance.IsPressed (_xPlayerIndex, type);
	}

	public override void SetVibration (float left, float right)
	{
		GamePad.SetVibration (_xPlayerIndex, left, right);
	}

	public override bool Up (GamepadInputType type)
	{
		return XInputTracker.Instance.Up (_xPlayerIndex, type);
	}

	public override float Value (GamepadInputType type)
	{
		return XInputTracker.Instance.GetAxisValue (_xPlayerIndex, type);
	}
}

public static class XInputMapper
{
	public static bool IsInputPressed (PlayerIndex player, GamepadInputType inputType)
	{
		GamePadState state = GamePad.GetState (player, GamePadDeadZone.Circular);

		if (!state.IsConnected) {
			return false;
		}

		// Only RT and D are read; D comes from the A button, and every other type reports false.
		switch (inputType) {
		case GamepadInputType.RT:
			return state.Triggers.Right > 0f;

		case GamepadInputType.D:
			return state.Buttons.A == ButtonState.Pressed;

		default:
			return false;
		}
	}

	public static int TryGuessPlayer (GamepadInputType inputType)
	{
		// Here pressed means no pad has matched yet; a second match resets the result to -1, so
		// pads 0 and 2 both pressing give -1, as does no pad.
		bool pressed = true;
		int result = -1;

		for (int i = 0; i < 4; ++i) {
			if (IsInputPressed ((PlayerIndex)i, inputType)) {
				if (pressed) {
					result = i;
					pressed = false;
				} else {
					result = -1;
					break;
				}
			}
		}

		return result;
	}
}
