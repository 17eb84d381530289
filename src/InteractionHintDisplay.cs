/*
 * Shows an interaction prompt listing the controls of the players in range, rebuilt on every
 * Refresh after the base focus handling.
 */
using System.Text;
using UnityEngine;
using TMPro;

public class InteractionHintDisplay : InteractionDisplayBase, IInteractable
{
	public TextMeshProUGUI TextField;
	public string ActionName = "interact";
	public string Separator = " / ";
	private StringBuilder _controlsString = new StringBuilder();

	public override void Refresh ()
	{
		base.Refresh ();

		if (_controlsString == null) _controlsString = new StringBuilder(); else _controlsString.Clear();
		// Copies the players' IDs into an array for the helper lookups below; with no players the
		// array is empty.
		var ids = new int[_playersInRange.Count];
		int i = 0;
		foreach (var player in _playersInRange) {
			ids [i] = player.PlayerID;
			i++;
		}
		var displayDatas = InputHelper.GetPlayerGamepadActionSprites (ids, ContextAction.Interact, -1);
		// The keyboard player's key text comes first, in bold, ahead of the gamepad sprite tags,
		// with ActionName last after a space.
		foreach (var id in ids) {
			if (InputManager.KeyboardPlayerNumber == id) {
				_controlsString.Append ("<b>");
				_controlsString.Append (InputHelper.GetPlayerKeyboardActionString (ContextAction.Interact, id, -1, " "));
				_controlsString.Append ("</b>");
			}
		}
		foreach (var displayData in displayDatas) {
			_controlsString.Append (displayData.GetTMProSpriteTag ());
		}
		_controlsString.Append (" ");
		_controlsString.Append (ActionName);

		TextField.text = _controlsString.ToString ();
	}
}
