/*
 * Lets an object report whether its gizmos may be drawn.
 */
using UnityEngine;

public interface IDrawGizmoControl {
	bool CanDrawGizmos();
}
