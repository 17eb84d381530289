/*
 * Holds a callback from Setup and runs the subclass hook after storing it. Satisfy fires that
 * callback, and Unsetup clears it before its own hook.
 */
using System;
using UnityEngine;

public abstract class AbstractActivationConditionSO : ScriptableObject {
	private Action _callback;

	/// <summary>
	/// Calling Satisfy before Setup or after Unsetup only logs an error.
	/// </summary>
	public void Satisfy() {
		if (_callback != null) {
			_callback();
		} else {
			Debug.LogError("Callback is null!");
		}
	}

	public void Setup(Action callback) {
		this._callback = callback;

		CustomSetup();
	}
	public abstract void CustomSetup();


	public void Unsetup() {
		this._callback = null;
		
		CustomUnsetup();
	}
	public abstract void CustomUnsetup();

	public virtual void CustomReset() {}

	public abstract bool IsSatisfied();
}
