/*
 * Asset that pairs a display theme with the list of input bindings for one controller layout.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName="Data/Input/Gamepad Binding", fileName="NewGamepadBinding")]
public class GamepadBinding : ScriptableObject {
    public GamepadBindingDisplayTheme DisplayTheme;
    public List<InputBinding> Bindings = new List<InputBinding>();
}
