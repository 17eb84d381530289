/*
 * Shows the keyboard/mouse and gamepad bindings of one action as text, refreshed each time the
 * object is enabled. The entries are gathered for either all gamepads or only the ones listed in
 * Indices, and PlayerControls chooses between player-specific and core lookups. They are then
 * joined with ControlsSeparator and written to TextToFill.
 */
using System.Collections.Generic;
using System.Linq;
using Control = ContextAction;
using UnityEngine;
using TMPro;

public class ControlInfoTextFill : MonoBehaviour
{
	public Control Control;
	public GameObject ActiveObject;
	public TextMeshProUGUI TextToFill;

	[Header("KBM")]
	public bool DoIgnoreKBMPLayers;

	/// <summary>
	/// Passed unchanged to every InputHelper lookup in this class.
	/// </summary>
	public int Subaxis = -1;
	public string ControlsSeparator = " / ";
	[Header("Empty for all indices")]
	public int[] Indices = new int[0];
	public bool PlayerControls = true;

	protected void OnEnable()
	{
		FillDisplay();
	}

	public void FillDisplay()
	{
		string controlString = string.Empty;
		// An empty result hides ActiveObject, so an action with no bindings shows nothing.
		controlString = GetControlString(PlayerControls, Indices);

		// visibility
		ActiveObject.SetActive(!string.IsNullOrEmpty(controlString));

		// fill value
		TextToFill.text = controlString;
	}

	/// <summary>
	/// Get a gamepad control string
	/// If no Indices given apply for all indices
	/// </summary>
	private string GetControlString(bool playerControls, params int[] indices)
	{
		List<string> list = new List<string>();
		//All gamepads
		if (Indices == null || Indices.Length == 0)
		{
			List<GamepadInputTypeDisplayData> GamepadControlList
				= playerControls ? InputHelper.GetAllPlayerGamepadActionSprites(Control, Subaxis)
				: InputHelper.GetAllGamepadActionSprites(Control, Subaxis);

			// The keyboard entry is added before any gamepad tags, so it always comes first in the
			// text.
			if (!DoIgnoreKBMPLayers)
			{
				if (playerControls)
				{
					// The keyboard entry is added only when KeyboardPlayerNumber is zero or more.
					if (InputManager.KeyboardPlayerNumber >= 0)
					{
						list.Add(InputHelper.GetPlayerKeyboardActionString(Control, InputManager.KeyboardPlayerNumber, Subaxis, " "));
					}
				}
				else
				{//core controls always allow keyboard/mouse control (don't care about player settings)
					list.Add(InputHelper.GetKeyboardActionString(Control, Subaxis, " ", null));
				}
			}

			foreach (GamepadInputTypeDisplayData g in GamepadControlList)
			{
				list.Add(g.GetTMProSpriteTag());
			}
		}
		//Get control string for given gamepad indicies
		else
		{
			List<GamepadInputTypeDisplayData> GamepadControlList
				= playerControls ? InputHelper.GetPlayerGamepadActionSprites(Indices, Control, Subaxis)
				: InputHelper.GetGamepadActionSprites(Indices, Control, Subaxis);

			if (!DoIgnoreKBMPLayers)
			{
				foreach (int index in Indices)
				{
					// Each listed index that matches the keyboard player (player mode) or equals 0
					// (core mode) adds a keyboard entry, so a repeated index adds it twice.
					if ((playerControls && InputManager.KeyboardPlayerNumber == index) || (!playerControls && index == 0))
					{
						list.Add(InputHelper.GetPlayerKeyboardActionString(Control, -1, Subaxis, " "));
					}
				}
			}
			foreach (GamepadInputTypeDisplayData g in GamepadControlList)
			{
				list.Add(g.GetTMProSpriteTag());
			}
		}
		// An empty list gives an empty string; a keyboard string K and one sprite tag T give "K /
		// T" with the default separator.
		return string.Join(ControlsSeparator, list.ToArray());
	}
}
