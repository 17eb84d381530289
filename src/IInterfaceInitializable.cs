/*
 * Lifecycle hooks: Cache takes the owning TargetInterface; setup, start, stop, reset take nothing.
 */
using UnityEngine;

public interface IInterfaceInitializable{
	void Cache(TargetInterface ownerInterface);
	void OnSetup();
	void OnStart();
	void OnStop();
	void OnReset();
}
