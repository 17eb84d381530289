/*
 * Tracks which players currently focus an interactable and turns that set into one focused or
 * unfocused state. OnFocused and OnLoseFocus edit the player set and then call Refresh, which
 * shows or hides the out-of-focus objects and fires the focus effects only when the state flips.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvaren.Systems.TriggerEffect;

public class InteractionDisplayBase : PoolSpawnedMonoBehaviour, IInteractable
{
	[Header ("Runtime")]
	public bool InFocus;

	public List<GameObject> InactiveOutOfFocusObjects = new List<GameObject> ();

	protected HashSet<PlayerInterface> _playersInRange = new HashSet<PlayerInterface> ();

	public List<AbstractEffect> EffectsOnFocused = new List<AbstractEffect> ();
	public List<AbstractEffect> EffectsOnUnfocused = new List<AbstractEffect> ();

	protected override void OnEachDisable ()
	{
		base.OnEachDisable ();
		// Only the flag is reset, so a later Refresh with players still in the set fires the
		// focused effects again.
		InFocus = false;
	}

	public virtual void OnFocused (PlayerInterface playerInterface)
	{
		// The set ignores duplicate adds, so one OnLoseFocus undoes repeated OnFocused calls by
		// the same player.
		_playersInRange.Add (playerInterface);
		this.Refresh ();
	}

	public virtual void Refresh ()
	{
		if (_playersInRange.Count > 0) {
			InactiveOutOfFocusObjects.GameObjectSetActive (true);
			// If this is anything other than first focus, then ignore
			if (!InFocus) {
				InFocus = true;
				for (int i = 0; i < EffectsOnFocused.Count; ++i) {
					EffectsOnFocused [i].Trigger (this.gameObject);
				}
			}
		} else {
			InactiveOutOfFocusObjects.GameObjectSetActive (false);
			// If this is not the last unfocus, ignore it
			if (InFocus) {
				InFocus = false;
				for (int i = 0; i < EffectsOnUnfocused.Count; ++i) {
					EffectsOnUnfocused [i].Trigger (this.gameObject);
				}
			}
		}
	}

	public virtual void OnInteract (PlayerInterface playerInterface)
	{
	}

	public void OnInteractContinuous (PlayerInterface playerInterface)
	{

	}

	public virtual void OnLoseFocus (PlayerInterface playerInterface)
	{
		if (!_playersInRange.Remove (playerInterface)) {
			Debug.LogWarning ("Trying to lose focus on a nonregistered player!", this);
			return;
		}
		this.Refresh ();
	}
}
