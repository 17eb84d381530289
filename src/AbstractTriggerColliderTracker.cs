using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractTriggerColliderTracker<T> : MonoBehaviour where T:Component
{
	private List<Collider2D> _inside = new List<Collider2D> ();

	protected virtual void FixedUpdate ()
	{
		// When the time is paused, there is a chance that the OnTrigger set of functions won't be called for enter/leave state,
		//	therefore we explicitly check to make sure the object is still active
		if (Time.timeScale > 0.0f) {
			// Removing via OnTriggerExit2D shrinks the list, so the index steps back to avoid
			// skipping the next element.
			for (int i = 0; i < _inside.Count; i++) {
				if (_inside [i] == null || _inside [i].gameObject == null || !_inside [i].gameObject.activeInHierarchy) {
					OnTriggerExit2D (_inside [i]);
					i--;
				}
			}
		}
	}

	protected void OnTriggerEnter2D (Collider2D collision)
	{
		// Only colliders with a T on themselves or a parent, inactive ones included, are recorded,
		// so exits for other colliders are ignored by Remove.
		var target = collision.gameObject.GetComponentInParent<T> (true);
		if (target != null) {
			_inside.Add (collision);
			OnEnter (target);
		}
	}

	protected void OnTriggerExit2D (Collider2D collision)
	{
		if (_inside.Remove (collision)) {
			// A destroyed collider is still removed from the list, but OnExit cannot be called
			// since its target can no longer be found.
			if (collision != null) {
				var target = collision.gameObject.GetComponentInParent<T> (true);
				if (target != null) {
					OnExit (target);
				}
			}
		}
	}

	protected abstract void OnEnter (T target);

	protected abstract void OnExit (T target);
}
