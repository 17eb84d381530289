/*
 * Editor gizmo test that draws the line A–B, the segment A–P and P's perpendicular onto that line.
 */
using UnityEngine;

public class Test_ClosestLinePoint : MonoBehaviour
{
	public Transform A;
	public Transform B;
	public Transform P;


	/// <summary>
	/// Projects onto the infinite line, with no clamp to a segment; origin, direction (2,0,0) and
	/// point (3,4,0) give (3,0,0).
	/// </summary>
	public static Vector3 NearestPointOnLine(Vector3 linePnt, Vector3 lineDir, Vector3 pnt)
	{
		lineDir.Normalize();//this needs to be a unit vector
		var v = pnt - linePnt;
		var d = Vector3.Dot(v, lineDir);
		return linePnt + lineDir * d;
	}
	
	private void OnDrawGizmos()
	{
		if (A == null || B == null || P == null)
		{
			return;
		}
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(A.position, B.position);
		Gizmos.color = Color.red;
		Gizmos.DrawLine(A.position, P.position);

		Vector3 closestPoint = NearestPointOnLine(A.position, (B.position - A.position).normalized, P.position);

		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(P.position, closestPoint);
	}
}
