/*
 * Lookup tables and label helpers for input types. The two bool arrays are indexed by the integer
 * value of GamepadInputType and have 16 entries each, in enum order.
 */
using UnityEngine;

public static class GamepadInputTypeHelper {

    public static readonly bool[] InputTypeIsDirectional = new bool[] {
        true,
        true,
        true,

        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false
    };

    /// <summary>
    /// The first three entries are both directional and axis. Entries 11 and 12 are axis but not
    /// directional.
    /// </summary>
    public static readonly bool[] InputTypeIsAxis = new bool[] {
        true,
        true,
        true,

        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        true,
        true,
        false,
        false,
        false
    };

    public static readonly GamepadInputType[] AllInputTypes = System.Enum.GetValues(typeof(GamepadInputType)) as GamepadInputType[];

	/// <summary>
	/// Extension method that gives short labels for mouse buttons and LeftShift. Alpha0 to Alpha9
	/// become their digit; for example Alpha7 minus Alpha0 is 7, giving "7". Any other key uses its
	/// enum name.
	/// </summary>
	public static string Readable(this KeyCode keycode) {
		switch (keycode) {
		case KeyCode.Mouse0:
			return "LMB";
		case KeyCode.Mouse1:
			return "RMB";
		case KeyCode.Mouse2:
			return "MMB";
        case KeyCode.LeftShift:
            return "L. Shift";
		default:
			break;
		}
		if ((int)keycode >= (int)KeyCode.Alpha0 && (int)keycode <= (int)KeyCode.Alpha9) {
			return ((int)keycode - (int)KeyCode.Alpha0).ToString();
		}
		return keycode.ToString();
	}
}
