/*
 * Wraps one joystick number and a matched GamepadBinding, and answers input queries by handing
 * each GamepadInputType to its InputBinding together with the joystick number. The constructor
 * registers every binding for tracking on that joystick and indexes the bindings by type. Queries
 * for a type with no binding log a warning and return a neutral value: false, 0 or Vector2.zero.
 * The first Down that reports a press also tries to guess the matching XInput player slot, and
 * vibration uses that slot.
 */
using System.Collections.Generic;
using UnityEngine;
public class AInputGamepad : AbstractGamepad {
    private GamepadBinding _matchedBinding;
    private Dictionary<GamepadInputType, InputBinding> _bindingMap;
    /// <summary>
    /// Stays at -1 until a Down query guesses a player slot, and SetVibration does nothing while it
    /// is -1.
    /// </summary>
    private int _xinputNumber = -1;
    public int XInputNumber {
        get { return _xinputNumber; }
        protected set { _xinputNumber = value; }
    }

    public override GamepadBindingDisplayTheme DisplayTheme {
        get {
            if (_matchedBinding != null) {
                return _matchedBinding.DisplayTheme;
            }
            return null;
        }
    }

    /// <summary>
    /// matchingBinding must be non-null because its Bindings are read at once. Two bindings with
    /// the same Type make Dictionary.Add throw, so each type may appear only once.
    /// </summary>
    public AInputGamepad(int joystickNumber, GamepadBinding matchingBinding) : base(joystickNumber) {
        _matchedBinding = matchingBinding;
        _bindingMap = new Dictionary<GamepadInputType, InputBinding>(new GamepadInputTypeComparer());
        var bindings = matchingBinding.Bindings;
        for (int i = 0; i < bindings.Count; ++i) {
            bindings[i].SetupAInputTracking(joystickNumber);
            _bindingMap.Add(bindings[i].Type, bindings[i]);
        }
    }

    public override void SetVibration(float left, float right) {
        if (XInputNumber != -1) {
            XInputDotNetPure.GamePad.SetVibration(((XInputDotNetPure.PlayerIndex)XInputNumber), left, right);
        }
    }

    /// <summary>
    /// Checks the types in enum order and returns the first one that went down. The last entry of
    /// AllInputTypes is never checked. Because it calls Down, it can also trigger the XInput player
    /// guess.
    /// </summary>
    public override GamepadInputType AnyDown() {
        for (int i = 0; i < GamepadInputTypeHelper.AllInputTypes.Length - 1; ++i) {
            var p = GamepadInputTypeHelper.AllInputTypes[i];
            if (Down(p)) {
                return p;
            }
        }
        return GamepadInputType.None;
    }

    public override bool IsPressed(GamepadInputType type) {
        if (_bindingMap.ContainsKey(type)) {
            return _bindingMap[type].IsPressed(JoystickNumber);
        } else {
            Debug.LogWarning("Binding " + type + " not defined!");
        }
        return false;
    }
    public override bool Down(GamepadInputType type) {
        if (_bindingMap.ContainsKey(type)) {
            var b = _bindingMap[type].Down(JoystickNumber);
            // The guess is only tried while no slot is known. Once TryGuessPlayer returns
            // something other than -1, later presses keep that slot.
            if (b && XInputNumber == -1) {
                XInputNumber = XInputMapper.TryGuessPlayer(type);
                if (XInputNumber != -1) {
                    Debug.Log("XINPUT MAPPER -> guessing that joystick " + JoystickNumber + " is player " + XInputNumber);
                }
            }
            return b;
        } else {
            Debug.LogWarning("Binding " + type + " not defined!");
        }
        return false;
    }
    public override bool Up(GamepadInputType type) {
        if (_bindingMap.ContainsKey(type)) {
            return _bindingMap[type].Up(JoystickNumber);
        } else {
            Debug.LogWarning("Binding " + type + " not defined!");
        }
        return false;
    }
    public override float Value(GamepadInputType type) {
        if (_bindingMap.ContainsKey(type)) {
            return _bindingMap[type].Value(JoystickNumber);
        } else {
            Debug.LogWarning("Binding " + type + " not defined!");
        }
        return 0f;
    }
    public override Vector2 Direction(GamepadInputType type) {
        if (_bindingMap.ContainsKey(type)) {
            return _bindingMap[type].Direction(JoystickNumber);
        } else {
            Debug.LogWarning("Binding " + type + " not defined!");
        }
        return Vector2.zero;
    }
}
