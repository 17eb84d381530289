/*
 * Per-device input queries keyed by ContextAction: three bool checks, an axis and a 2D vector.
 */
using UnityEngine;

public interface IDeviceMappingPair {
	int DeviceNumber { get; }
	bool IsPressed(ContextAction action);
	bool Down(ContextAction action);
	bool Up(ContextAction action);
	float GetAxis(ContextAction action);
	Vector2 GetVector(ContextAction action);
}
