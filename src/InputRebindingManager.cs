/*
 * Static helpers read and rebind per-player gamepad and keyboard bindings, and detect which
 * control was just pressed so it can be captured as a new binding. A single asset, loaded lazily
 * from Resources, supplies the list of rebindable actions. Rebind methods fetch a player's mapping
 * from InputManager, change it, and hand it back; Get methods only read it. Keyboard bindings are
 * addressed by action plus subcontext, and the Joystick subcontext is neither rebindable nor
 * readable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Manager/InputRebindingManager", fileName = "InputRebindingManager")]
public class InputRebindingManager : ScriptableObject
{
	private static InputRebindingManager instance = null;
    public static string ResourcePath = "InputRebindingManager";

    /// <summary>
    /// Private accessor that loads the asset on first use. Unlike the mapping singletons, it logs
    /// nothing when the load fails.
    /// </summary>
    private static InputRebindingManager _instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load(ResourcePath) as InputRebindingManager;
            }
            return instance;
        }
    }
    [Serializable]
    public struct ActionTypePair
    {
        public ContextAction Action;
    }

    public ActionTypePair[] RebindableActions;
    public static ActionTypePair[] RebindableActionTypePairs
    {
        get { return _instance.RebindableActions; }
    }

    /// <summary>
    /// Reads, modifies and then stores: the changed mapping is passed back through
    /// SetGamepadPlayerMapping after Set.
    /// </summary>
    public static void RebindGamepadAction(int playerIndex, ContextAction action, params GamepadInputType[] newBindings)
    {
        GamepadInputActionMapping playerMapping = InputManager.GetGamepadPlayerMapping(playerIndex);
        playerMapping.Set(action, newBindings);
        InputManager.SetGamepadPlayerMapping(playerIndex, playerMapping);
    }

    public static GamepadInputType[] GetGamepadBinding(int playerIndex, ContextAction action)
    {
        return InputManager.GetGamepadPlayerMapping(playerIndex).Get(action);
    }

    /// <summary>
    /// Polls connected controllers in dictionary order and skips the entry keyed 0. Returns the
    /// first control reported by AnyDown, or None if nothing was pressed this frame.
    /// </summary>
    public static GamepadInputType AnyGamepadControlDown()
    {
        foreach (KeyValuePair<int, AbstractGamepad> pair in InputManager.GetConnectedControllers())
        {
            if (pair.Key == 0)
            {
                continue;
            }
            GamepadInputType pressed = pair.Value.AnyDown();
            if (pressed != GamepadInputType.None)
            {
                return pressed;
            }
        }
        return GamepadInputType.None;
    }

    /// <summary>
    /// Input.anyKeyDown skips the scan on frames with no key press. Otherwise only keys listed in
    /// AllowedKeycodes are recognised, in array order, so a pressed key outside that list also
    /// yields None.
    /// </summary>
    public static KeyCode AnyKeyboardKeyDown()
    {
        if (!Input.anyKeyDown)
        {
            // KeyCode.None is the "nothing pressed" result; callers must test for it, as it is never
            // a valid binding here.
            return KeyCode.None;
        }
        for (int i = 0; i < KeycodeInputUtility.AllowedKeycodes.Length; i++)
        {
            if (Input.GetKeyDown(KeycodeInputUtility.AllowedKeycodes[i]))
            {
                return KeycodeInputUtility.AllowedKeycodes[i];
            }
        }
        return KeyCode.None;
    }

    /// <summary>
    /// A Joystick subcontext returns immediately, leaving the mapping unchanged.
    /// </summary>
    public static void RebindKeyboardAction(int playerIndex, ContextAction action, SubcontextAction subcontext, params KeyCode[] newBindings)
    {
        if (subcontext == SubcontextAction.Joystick)
        {
            return;
        }
        KeyboardInputActionMapping playerMapping = InputManager.GetKeyboardPlayerMapping(playerIndex);
        playerMapping.Set(action, subcontext, newBindings);
        InputManager.SetKeyboardPlayerMapping(playerIndex, playerMapping);
    }

    public static KeyCode[] GetKeyboardBinding(int playerIndex, ContextAction action, SubcontextAction subcontext)
    {
        if (subcontext == SubcontextAction.Joystick)
        {
            // Every no-binding case returns a one-element array of KeyCode.None rather than null or
            // empty, so callers can always read index 0.
            return new KeyCode[1];
        }
        KeyboardInputActionMapping playerMapping = InputManager.GetKeyboardPlayerMapping(playerIndex);
        KeyboardInputActionMapping.IInputDefinition input = playerMapping.Get(action);
        if (input == null)
        {
            return new KeyCode[1];
        }

        // The definition type must match the subcontext: a ButtonDefinition answers only Button,
        // and a DirectionDefinition only non-Button subcontexts. Asking a ButtonDefinition for Up
        // falls through to the one-element None array.
        if (input is KeyboardInputActionMapping.ButtonDefinition && subcontext == SubcontextAction.Button)
        {
            return (input as KeyboardInputActionMapping.ButtonDefinition).Keys;
        } 
        else if (input is KeyboardInputActionMapping.DirectionDefinition && subcontext != SubcontextAction.Button)
        {
            // Right and Left read the horizontal axis's positive and negative buttons; Up and Down
            // read the vertical axis's. Any other value leaves the switch and gets the None
            // result.
            switch (subcontext)
            {
                case SubcontextAction.Right: 
                    return (input as KeyboardInputActionMapping.DirectionDefinition).HorizontalAxis.PositiveButton.Keys;
                case SubcontextAction.Left:
                    return (input as KeyboardInputActionMapping.DirectionDefinition).HorizontalAxis.NegativeButton.Keys;
                case SubcontextAction.Up:
                    return (input as KeyboardInputActionMapping.DirectionDefinition).VerticalAxis.PositiveButton.Keys;
                case SubcontextAction.Down:
                    return (input as KeyboardInputActionMapping.DirectionDefinition).VerticalAxis.NegativeButton.Keys;
            }
        }
        return new KeyCode[1];
    }
}
