/*
 * Base contract for a gamepad tied to one joystick number. Subclasses supply a display theme,
 * vibration, and per-input pressed, down, up, scalar and 2D direction state, all keyed by
 * GamepadInputType.
 */
using UnityEngine;

public abstract class AbstractGamepad {
    public int JoystickNumber {
        get;
        protected set;
    }

    public AbstractGamepad(int joystickNumber) {
        JoystickNumber = joystickNumber;
    }

    public abstract GamepadBindingDisplayTheme DisplayTheme {
        get;
    }

    public abstract void SetVibration(float left, float right);
    public abstract GamepadInputType AnyDown();
    public abstract bool IsPressed(GamepadInputType type);
    public abstract bool Down(GamepadInputType type);
    public abstract bool Up(GamepadInputType type);
    public abstract float Value(GamepadInputType type);
    public abstract Vector2 Direction(GamepadInputType type);
}
