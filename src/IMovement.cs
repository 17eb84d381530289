using UnityEngine;

/// <summary>
/// Movement control: set a destination, query path, arrival and velocity, stop, and control tweens
/// by index.
/// </summary>
public interface IMovement {
	bool SetDestination(Vector3 destination);
	void UpdateRotation(bool update);
	bool HasPath();
	Vector3 Velocity();
	bool HasArrived();
	void Stop();
	bool StartTween(int index);
	bool StopTween(int index);
	bool IsTweenRunning(int index);
}
