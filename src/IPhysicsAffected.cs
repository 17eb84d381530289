/*
 * Applies a 2D force with a chosen ForceMode2D through one method.
 */
using UnityEngine;

public interface IPhysicsAffected {
	void AddUnrestrictedForce(Vector2 forceVector, ForceMode2D mode);
}
