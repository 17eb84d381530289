using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Collection of user interface utilities.
/// </summary>
public static class InputHelper {

    public static string GetPlayerKeyboardActionString(ContextAction action, int player, int axis = -1, string separator = "/") {

        // A player whose gamepad number is not 0 gets null, not keyboard text. A negative player
        // reads the default keyboard mapping.
        if (player >= 0 && InputManager.GetPlayerGamepadNumber(player) != 0) return null;

        KeyboardInputActionMapping map = (player >= 0) ? InputManager.GetKeyboardPlayerMapping(player) : DefaultKeyboardActionMapping.Instance.Mapping;

        return GetKeyboardActionString(action, axis, separator, map);

    }

    public static string GetKeyboardActionString(ContextAction action, int axis = -1, string separator = "/", KeyboardInputActionMapping mapping = null) {

        // Without a mapping, the default keyboard mapping is used.
        if (mapping == null) mapping = DefaultKeyboardActionMapping.Instance.Mapping;

        KeyboardInputActionMapping.IInputDefinition def = mapping.Get(action);

        // Axis -1 means all directions, 0 horizontal and 1 vertical. Values below -1 skip this
        // block and return the definition's own text, as do definitions that are not directions.
        if (axis >= -1) { // axis = -1 or greater reflects directional output

            KeyboardInputActionMapping.DirectionDefinition dir = def as KeyboardInputActionMapping.DirectionDefinition;

            // Lists three keys plus the scroll wheel. Axis 0 gives only the keys, -1 gives both
            // joined by the separator (keys/Scroll-wheel), and any other axis gives only the
            // scroll wheel.
            if (action == ContextAction.ComponentSwitching) {

                string keyboardMouse = ArrayExtensions.Join(",", new string[] { dir.HorizontalAxis.PositiveButton.ToString(), dir.VerticalAxis.NegativeButton.ToString(), dir.HorizontalAxis.NegativeButton.ToString() });
                string mouse = "Scroll-wheel";

                if (axis == -1) return ArrayExtensions.Join(separator, new string[] { keyboardMouse, mouse });
                else if (axis == 0) return keyboardMouse;
                else return mouse;

            }
            else if (dir != null) {

                // Axis -1 or above 1 lists the keys in the order up, left, down, right: vertical
                // positive, horizontal negative, vertical negative, horizontal positive.
                if (axis == 0) return dir.HorizontalAxis.ToString(separator);
                else if (axis == 1) return dir.VerticalAxis.ToString(separator);
                else return ArrayExtensions.Join(separator, new string[] { dir.VerticalAxis.PositiveButton.ToString(), dir.HorizontalAxis.NegativeButton.ToString(), dir.VerticalAxis.NegativeButton.ToString(), dir.HorizontalAxis.PositiveButton.ToString() });

            }

        }

        return def.ToString();

    }

    #region Gamepad Sprites

    public static GamepadInputTypeDisplayData GetPlayerGamepadActionSprite(ContextAction action, int player, int axis = -1) {

        return GetGamepadActionSprite(action, (InputManager.GetPlayerGamepadNumber(player)), axis);

    }

    public static GamepadInputTypeDisplayData GetGamepadActionSprite(ContextAction action, int gamepad, int axis = -1) {

        AbstractGamepad g = InputManager.GetGamepad(gamepad);

        if (g != null) {

            // Uses the default gamepad mapping rather than the player's, and only its first input.
            GamepadInputType type = DefaultGamepadActionMapping.Instance.Mapping.Get(action)[0];

            return g.DisplayTheme.GetData(type, axis);

        }

        // With no gamepad at that number, the caller receives default display data.
        return default(GamepadInputTypeDisplayData);

    }

    /// <summary>
    /// Get all the current unique players' gamepad action sprites for the specified Action
    /// </summary>
    /// <returns>The action sprites directly linked to the player gamepads.</returns>
    public static List<GamepadInputTypeDisplayData> GetAllPlayerGamepadActionSprites(ContextAction action, int axis = -1) {

        return GetGamepadActionSpritesInternal(InputManager.GetPlayerControllers(), action, axis);

    }

    /// <summary>
    /// Get all the current unique gamepads' action sprites for the specified Action
    /// </summary>
    /// <returns>The action sprites directly linked to the gamepads.</returns>
    public static List<GamepadInputTypeDisplayData> GetAllGamepadActionSprites(ContextAction action, int axis = -1) {

        return GetGamepadActionSpritesInternal(InputManager.GetConnectedControllers(), action, axis);

    }

    /// <summary>
    /// Gets the unique action sprites for the specified player indicies based on what joysticks are assigned if players had joysticks.
    /// </summary>
    /// <returns>The action sprites directly linked to the player indicies if they had joystick assignments.</returns>
    /// <param name="indices">Player indices.</param>
    /// <param name="action">Action.</param>
    public static List<GamepadInputTypeDisplayData> GetPlayerGamepadActionSprites(IEnumerable<int> indices, ContextAction action, int axis) {

        List<int> gamepadIndices = new List<int>();

        // Several players sharing a gamepad number are collapsed later, when duplicate themes are
        // dropped.
        foreach (int index in indices) gamepadIndices.Add(InputManager.GetPlayerGamepadNumber(index));

        return GetGamepadActionSprites(gamepadIndices, action, axis);

    }

    /// <summary>
    /// Gets the unique action sprites for the specified gamepad indices while ensuring the representation of their joystick type (not number of players).
    /// </summary>
    /// <returns>The action sprites directly linked to the gamepads represented by the indices.</returns>
    /// <param name="indices">Gamepad numbers.</param>
    /// <param name="action">Action.</param>
    public static List<GamepadInputTypeDisplayData> GetGamepadActionSprites(IEnumerable<int> indices, ContextAction action, int axis) {

        List<GamepadInputTypeDisplayData> icons = new List<GamepadInputTypeDisplayData>();
        // Keeps one icon per distinct display theme, in order of first appearance. Two gamepads
        // with the same theme produce one icon, so the count reflects controller styles, not
        // players.
        HashSet<GamepadBindingDisplayTheme> modules = new HashSet<GamepadBindingDisplayTheme>();

        foreach (int index in indices) {

            AbstractGamepad g = InputManager.GetGamepad(index);

            if (g != null) {

                GamepadBindingDisplayTheme mod = g.DisplayTheme;

                if (modules.Add(mod)) {

                    // Only the first input bound to the action in that gamepad number's mapping is
                    // shown.
                    GamepadInputType type = InputManager.GetGamepadPlayerMapping(index).Get(action)[0];

                    icons.Add(mod.GetData(type, axis));

                }

            }

        }

        return icons;

    }

    /// <summary>
    /// Gets all contextual action gamepad bindings stylized per unique gamepad.
    /// </summary>
    /// <returns>The gamepad action sprites.</returns>
    private static List<GamepadInputTypeDisplayData> GetGamepadActionSpritesInternal(Dictionary<int, AbstractGamepad> target, ContextAction action, int axis) {

        List<GamepadInputTypeDisplayData> icons = new List<GamepadInputTypeDisplayData>();
        HashSet<GamepadBindingDisplayTheme> modules = new HashSet<GamepadBindingDisplayTheme>();

        foreach (KeyValuePair<int, AbstractGamepad> p in target) {

            // Null entries are skipped and add no theme.
            if (p.Value != null) {

                GamepadBindingDisplayTheme mod = p.Value.DisplayTheme;

                if (modules.Add(mod)) {

                    GamepadInputType type = InputManager.GetGamepadPlayerMapping(p.Key).Get(action)[0];

                    icons.Add(mod.GetData(type, axis));

                }

            }

        }

        return icons;

    }

    #endregion

}
