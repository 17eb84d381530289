/*
 * Fans focus, lose-focus, interact and refresh calls out to a list of child displays, then raises
 * the matching event once the children have run. Children added or removed at runtime are brought
 * in line with the players already in range, so each child's player set mirrors the group's. A
 * child may itself be a group, in which case the calls recurse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InteractionDisplayGroup : InteractionDisplayBase
{
	[Header ("Interaction Display Group")]
	[SerializeField]
	protected List<InteractionDisplayBase> _baseList = new List<InteractionDisplayBase> ();

	public SafeEvent OnFocusedEvent = new SafeEvent ();
	public SafeEvent OnLoseFocusEvent = new SafeEvent ();
	public SafeEvent OnInteractEvent = new SafeEvent ();

	public void AddToBaseList (InteractionDisplayBase idb)
	{
		this._baseList.Add (idb);
		// Focuses the new child once per player already in range, so it doesn't stay unfocused
		// until another player arrives.
		foreach (var p in _playersInRange) {
			idb.OnFocused (p);
		}
	}

	public void RemoveFromBaseList (InteractionDisplayBase idb)
	{
		this._baseList.Remove (idb);
		foreach (var p in _playersInRange) {
			// Runs even when the child was not in the list, in which case the child logs a warning
			// for each player it never had.
			idb.OnLoseFocus (p);
		}
	}

	public override void Refresh ()
	{
		base.Refresh ();

		for (int i = 0; i < _baseList.Count; ++i) {
			_baseList [i].Refresh ();
		}
	}

	public override void OnFocused (PlayerInterface playerInterface)
	{
		// base.OnFocused calls this overridden Refresh, so children refresh before receiving the
		// player and again through their own OnFocused.
		base.OnFocused (playerInterface);
		OnFocusedGroup (playerInterface, _baseList);
		OnFocusedEvent.Invoke ();
	}

	public override void OnInteract (PlayerInterface playerInterface)
	{
		base.OnInteract (playerInterface);
		OnInteractGroup (playerInterface, _baseList);
		OnInteractEvent.Invoke ();
	}

	public override void OnLoseFocus (PlayerInterface playerInterface)
	{
		base.OnLoseFocus (playerInterface);
		OnLoseFocusGroup (playerInterface, _baseList);
		OnLoseFocusEvent.Invoke ();
	}

	protected static void OnFocusedGroup (PlayerInterface playerInterface, List<InteractionDisplayBase> group)
	{
		for (int i = 0; i < group.Count; ++i) {
			group [i].OnFocused (playerInterface);
		}
	}

	protected static void OnLoseFocusGroup (PlayerInterface playerInterface, List<InteractionDisplayBase> group)
	{
		for (int i = 0; i < group.Count; ++i) {
			group [i].OnLoseFocus (playerInterface);
		}
	}

	protected static void OnInteractGroup (PlayerInterface playerInterface, List<InteractionDisplayBase> group)
	{
		for (int i = 0; i < group.Count; ++i) {
			group [i].OnInteract (playerInterface);
		}
	}
}
