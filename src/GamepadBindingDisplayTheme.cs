/*
 * Maps gamepad input types to display data so UI text can show the matching controller icon as a
 * TextMesh Pro sprite tag. Both lookup methods first scan SubAxis when a non-negative axis is
 * given, then fall back to a dictionary built lazily from DisplayData and shared by both methods.
 * An unmatched request logs a warning and returns a placeholder.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public struct GamepadInputTypeDisplayData
{
	public string InputName;
	public GamepadInputType Type;
	public Sprite DisplaySprite;

	public string GetTMProSpriteTag ()
	{
		// For an InputName of X this yields <sprite="ControlIconsSpriteAtlas" name="X">, so
		// InputName must match a sprite name inside that asset.
		return "<sprite=\"" + GamepadBindingDisplayTheme.DISPLAY_SPRITE_ASSET + "\" name=\"" + this.InputName + "\">";
	}
}
[CreateAssetMenu(menuName = "Data/Input/GamepadBindingDisplayTheme", fileName = "NewGamepadBindingDisplayTheme")]
public class GamepadBindingDisplayTheme : ScriptableObject
{
	public const string DISPLAY_SPRITE_ASSET = "ControlIconsSpriteAtlas";
	Dictionary<GamepadInputType, GamepadInputTypeDisplayData> _displayMapping;

	[SerializeField]
	List<GamepadInputTypeDisplayData> DisplayData = new List<GamepadInputTypeDisplayData>();

	[SerializeField]
	List<SubAxisDisplayData> SubAxis = new List<SubAxisDisplayData>();

	public string GetTMProSpriteTag (GamepadInputType input, int axis = -1)
	{
		// Special case logic for axis
		if (axis >= 0) {
			for (int i = 0; i < SubAxis.Count; ++i) {
				var sa = SubAxis [i];
				// Takes the first SubAxis entry matching both type and axis, so list order decides
				// between duplicates.
				if (sa.Data.Type == input && SubAxis [i].Axis == axis) {
					return SubAxis [i].Data.GetTMProSpriteTag ();
				}
			}
		}

		// Whichever lookup method runs first fills this cache; DisplayData edits made afterwards
		// are not seen, and a Type listed twice makes Add throw.
		if (this._displayMapping == null) {
			this._displayMapping = new Dictionary<GamepadInputType, GamepadInputTypeDisplayData> (new GamepadInputTypeComparer ());
			for (int i = 0; i < DisplayData.Count; ++i) {
				_displayMapping.Add (DisplayData [i].Type, DisplayData [i]);
			}
		}

		// Grab from the normal lookup table
		if (_displayMapping.ContainsKey (input) && axis < 0)
			return _displayMapping [input].GetTMProSpriteTag ();

		// An axis request with no SubAxis match also ends here even when DisplayData has the type,
		// because the table lookup requires axis < 0.
		Debug.LogWarning ("Returning default display data! No display data defined for control " + input);
		return "<sprite=?>";
	}

	public GamepadInputTypeDisplayData GetData (GamepadInputType input, int axis = -1)
	{
		// Special case logic for axis
		if (axis >= 0) {
			for (int i = 0; i < SubAxis.Count; ++i) {
				var sa = SubAxis [i];
				if (sa.Data.Type == input && SubAxis [i].Axis == axis) {
					return SubAxis [i].Data;
				}
			}
		}

		if (this._displayMapping == null) {
			this._displayMapping = new Dictionary<GamepadInputType, GamepadInputTypeDisplayData> ();
			for (int i = 0; i < DisplayData.Count; ++i) {
				_displayMapping.Add (DisplayData [i].Type, DisplayData [i]);
			}
		}

		// Grab from the normal lookup table
		if (_displayMapping.ContainsKey (input) && axis < 0)
			return _displayMapping [input];

		Debug.LogWarning ("Returning default display data! No display data defined for control " + input);
		return default(GamepadInputTypeDisplayData);
	}
}
