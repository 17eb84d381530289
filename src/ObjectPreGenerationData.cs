/*
 * Holds a per-prefab cast radius that PositionerCircle reads during cast checks, and draws it as a
 * circle gizmo when UseCastRadius is on.
 */
using UnityEngine;

public class ObjectPreGenerationData : MonoBehaviour
{
	public bool UseCastRadius = true;
	public float CastRadius = 1f;
	public Color GizmoColor = Color.green;

	public void OnDrawGizmos()
	{
		if (UseCastRadius)
		{
			GizmoUtilities.DrawCircle(transform.position, CastRadius, GizmoColor);
		}
	}
}
