/*
 * Hands an object a Unity LayerMask through a single setter.
 */
using UnityEngine;

public interface ILayerMaskContainer {
	void SetLayerMask(LayerMask layermask);
}
