/*
 * Objects switched on or off for occlusion that return their own GameObject.
 */
using UnityEngine;

public interface IOcclusionActivatable{
	void SetOcclusionActivated(bool value);
	GameObject GetMyGameObject();
}
