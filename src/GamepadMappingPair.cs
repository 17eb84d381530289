using UnityEngine;

/// <summary>
/// Binds one gamepad to a per-action mapping. An action may list several inputs, and any one of
/// them can satisfy a query.
/// </summary>
public class GamepadMappingPair : IDeviceMappingPair {

    private GamepadInputActionMapping _mapping;

    public GamepadMappingPair(GamepadInputActionMapping mapping, AbstractGamepad gamepad) {

        this._mapping = mapping;
        this.Gamepad = gamepad;

    }

    public AbstractGamepad Gamepad { get; protected set; }
    public int DeviceNumber {
        get { return Gamepad.JoystickNumber; }
    }

    /// <summary>
    /// Retrieves the last button pressed.
    /// </summary>
    /// <returns>The last button pressed.</returns>
    public GamepadInputType AnyDown() {

        return Gamepad.AnyDown();

    }

    /// <summary>
    /// Returns true if the button is pressed.
    /// </summary>
    public bool IsPressed(ContextAction action) {

        // True as soon as any bound input is held. An action with no inputs reports false.
        GamepadInputType[] actions = _mapping.Get(action);

        for (int i = 0; i < actions.Length; i++) {

            if (Gamepad.IsPressed(actions[i])) return true;

        }

        return false;

    }

    /// <summary>
    /// Returns true if the button goes from off to on.
    /// </summary>
    public bool Down(ContextAction action) {

        GamepadInputType[] actions = _mapping.Get(action);

        for (int i = 0; i < actions.Length; i++) {

            if (Gamepad.Down(actions[i])) return true;

        }

        return false;

    }

    /// <summary>
    /// Returns true if the button goes from on to off.
    /// </summary>
    public bool Up(ContextAction action) {

        GamepadInputType[] actions = _mapping.Get(action);

        for (int i = 0; i < actions.Length; i++) {

            if (Gamepad.Up(actions[i])) return true;

        }

        return false;

    }

    /// <summary>
    /// Gets the radial axis value.
    /// </summary>
    /// <returns>The axis.</returns>
    public float GetAxis(ContextAction action) {

        GamepadInputType[] actions = _mapping.Get(action);
        float val = 0f;

        for (int i = 0; i < actions.Length; i++) {

            val = Gamepad.Value(actions[i]);

            // Returns the first bound input that reaches the global dead amount, so a resting
            // input listed first does not mask a later one being moved. If none reaches it, the
            // result is 0.
            if (Mathf.Abs(val) >= InputManager.GlobalAxisDeadAmount) return val;

        }

        return 0f;

    }

    /// <summary>
    /// Gets the directional vector for the buttons pressed.
    /// </summary>
    /// <returns>The vector.</returns>
    /// <param name="action">Joystick action type.</param>
    public Vector2 GetVector(ContextAction action) {

        GamepadInputType[] actions = _mapping.Get(action);
        Vector2 val = Vector2.zero;

        for (int i = 0; i < actions.Length; i++) {

            val = Gamepad.Direction(actions[i]);

            // Compares squared lengths to avoid a square root. A dead amount of 0.2 gives 0.04, so
            // (0.1, 0.15), with 0.0325, is dropped.
            if (val.sqrMagnitude < InputManager.GlobalAxisDeadAmount * InputManager.GlobalAxisDeadAmount) {

                val = Vector2.zero;

            }

            if (val != Vector2.zero) return val;

        }

        return Vector2.zero;

    }

}
