/*
 * Turns a polyline into a strip of set thickness, either as an outline of Vector2 points or as a
 * Mesh with UVs, and applies density-based or minimum mass to a Rigidbody2D. Each builder copies
 * the input twice and pushes the first copy out along a perpendicular at each point. When
 * UsePointsAsCenter is set, it also pushes the second copy the opposite way. The outline runs
 * along the first side and then back along the second side in reverse. End points take the
 * perpendicular of their segment, and inner points take one at the corner.
 */
using UnityEngine;

public class VerticesToMeshGeneration2D : MonoBehaviour 
{
	[Header("New Generation Method")]
	public bool ShouldReverseIndices = false;

	[Header("Drawing Density")]
	public bool UseAutoMass = true;
	public float PolygonDensity = 3.0f;
	public bool UseMinimumMass = true;
	public float MinimumMass = 0.5f;

	public float MaximumNormalLengthInEdgeColliderGeneration = 0.1f;
	public float GeneratedThickness = 0.1f;
	public bool UsePointsAsCenter = true;

	public void Apply(Rigidbody2D rigidbody2D, Collider2D collider)
	{
		// Density is set while useAutoMass is on. The sequence ends with useAutoMass false, and
		// the check below reads the mass these steps leave.
		if(UseAutoMass)
		{
			rigidbody2D.useAutoMass = true;
			collider.density = PolygonDensity;
			rigidbody2D.useAutoMass = false;
			rigidbody2D.useAutoMass = true;
			rigidbody2D.useAutoMass = false;
		}
		// This runs even when UseAutoMass is false and raises any lighter body to MinimumMass;
		// with the default, a mass of 0.3 becomes 0.5.
		if(UseMinimumMass)
		{
			if(rigidbody2D.mass < MinimumMass)
			{
				rigidbody2D.mass = MinimumMass;
			}
		}
	}

	public Vector2[] CreatePolygonColliderPointsFromEdge(Vector3[] points)
	{
		int length = points.Length;
		// Needs at least two points, since the first perpendicular reads points[1].
		Vector3[] finalPoints = new Vector3[length * 2];
		Vector2[] returnedPositions = new Vector2[finalPoints.Length];
		System.Array.Copy(points, 0, finalPoints, 0, length);
		System.Array.Copy(points, 0, finalPoints, length, length);

		for(int i = 0; i < length; i++)
		{
			//Make perpendicular
			Vector2 direction, perpendicular;
			
			if(i == 0)
			{
				direction = (points[1] - points[0]);
				// A direction of (1,0) gives (0,−1), so the first side is pushed to the right of
				// the direction of travel.
				perpendicular = - new Vector2(-direction.y, direction.x);
				perpendicular.Normalize();
			}
			else if(i == length - 1)
			{
				direction = (points[i] - points[i - 1]);
				perpendicular = - new Vector2(-direction.y, direction.x);
				perpendicular.Normalize();
			}
			else
			{
				//turning point
				Vector2 pointA = points[i - 1];
				Vector2 pointB = points[i];
				Vector2 pointC = points[i + 1];
				
				// AB_Position and BC_Position lie one unit from the corner along each neighbour.
				// Their chord's rotated normal therefore lies along the bisector; for example,
				// A(0,0), B(1,0), C(1,1) give (0.707,−0.707), which is on the same side as the end
				// perpendiculars.
				Vector2 AB_Vector = (pointA - pointB).normalized;
				Vector2 BC_Vector = (pointC - pointB).normalized;
				
				Vector2 AB_Position = pointB + AB_Vector;
				Vector2 BC_Position = pointB + BC_Vector;
				
				Vector2 AB_BC_Vector = (BC_Position - AB_Position).normalized;
				
				Vector2 normal = Vector3.Cross(AB_BC_Vector, Vector3.forward).normalized;
				
				perpendicular = normal;
				
				if(perpendicular.magnitude > MaximumNormalLengthInEdgeColliderGeneration)
				{
					perpendicular *= MaximumNormalLengthInEdgeColliderGeneration / perpendicular.magnitude;
				}
			}
			
			Vector3 normalizedPerpendicular = perpendicular.normalized;
			
			// With the default thickness of 0.1, each side moves 0.05 from the point. Otherwise
			// only the first copy moves, by the full 0.1, and the second copy stays on the input
			// line.
			if(UsePointsAsCenter)
			{
				finalPoints[i] = finalPoints[i] + (normalizedPerpendicular * GeneratedThickness * 0.5f);
				finalPoints[i + length] = finalPoints[i + length] - (normalizedPerpendicular * GeneratedThickness * 0.5f);
			}
			else
			{
				finalPoints[i] = finalPoints[i] + (normalizedPerpendicular * GeneratedThickness);
			}
		}
		for(int i = 0; i < length; i++)
		{
			returnedPositions[i] = finalPoints[i];
			// The second half is read from the end of finalPoints backwards, so three points give
			// the outline order 0,1,2,5,4,3.
			returnedPositions[i + length] = finalPoints[finalPoints.Length - 1 - i];
		}
		return returnedPositions;
	}

	public Vector2[] CreatePolygonColliderPointsFromEdge(Vector3[] points, Vector3 startNormal, Vector3 endNormal)
	{
		int length = points.Length;
		Vector3[] finalPoints = new Vector3[length * 2];
		Vector2[] returnedPositions = new Vector2[finalPoints.Length];
		System.Array.Copy(points, 0, finalPoints, 0, length);
		System.Array.Copy(points, 0, finalPoints, length, length);

		for(int i = 0; i < length; i++)
		{
			//Make perpendicular
			Vector2 direction, perpendicular;
			
			if(i == 0)
			{
				direction = (points[1] - points[0]);
				perpendicular = - new Vector2(-direction.y, direction.x);
				perpendicular.Normalize();
			}
			else if(i == length - 1)
			{
				direction = (points[i] - points[i - 1]);
				perpendicular = - new Vector2(-direction.y, direction.x);
				perpendicular.Normalize();
			}
			else
			{
				//turning point
				Vector2 pointA = points[i - 1];
				Vector2 pointB = points[i];
				Vector2 pointC = points[i + 1];
				
				Vector2 AB_Vector = (pointA - pointB).normalized;
				Vector2 BC_Vector = (pointC - pointB).normalized;
				
				Vector2 AB_Position = pointB + AB_Vector;
				Vector2 BC_Position = pointB + BC_Vector;
				
				Vector2 AB_BC_Vector = (BC_Position - AB_Position).normalized;
				
				Vector2 normal = Vector3.Cross(AB_BC_Vector, Vector3.forward).normalized;
				
				perpendicular = normal;
				
				if(perpendicular.magnitude > MaximumNormalLengthInEdgeColliderGeneration)
				{
					perpendicular *= MaximumNormalLengthInEdgeColliderGeneration / perpendicular.magnitude;
				}
			}
			
			Vector3 normalizedPerpendicular = perpendicular.normalized;
			
			// The end points use the given normals as passed, neither normalized nor flipped, in
			// place of their computed perpendiculars.
			if(i == 0)
			{
				normalizedPerpendicular = startNormal;
			}
			else if(i == points.Length - 1)
			{
				normalizedPerpendicular = endNormal;
			}
			
			if(UsePointsAsCenter)
			{
				finalPoints[i] = finalPoints[i] + (normalizedPerpendicular * GeneratedThickness * 0.5f);
				finalPoints[i + length] = finalPoints[i + length] - (normalizedPerpendicular * GeneratedThickness * 0.5f);
			}
			else
			{
				finalPoints[i] = finalPoints[i] + (normalizedPerpendicular * GeneratedThickness);
			}
		}
		for(int i = 0; i < length; i++)
		{
			returnedPositions[i] = finalPoints[i];
			returnedPositions[i + length] = finalPoints[finalPoints.Length - 1 - i];
		}
		return returnedPositions;
	}

	public Mesh CreateMeshFromEdge(Vector3[] points, Vector3 startNormal, Vector3 endNormal, Vector2 uvScale, out Vector2[] newVertices)
	{
		int length = points.Length;
		Vector3[] finalPoints = new Vector3[length * 2];
		Vector2[] uv = new Vector2[finalPoints.Length];
		//Triangle Points
		int[] tris = new int[(length - 1) * 6];
		newVertices = new Vector2[finalPoints.Length];
		System.Array.Copy(points, 0, finalPoints, 0, length);
		System.Array.Copy(points, 0, finalPoints, length, length);

		for(int i = 0; i < length; i++)
		{
			//Make perpendicular
			Vector2 direction, perpendicular;
			
			if(i == 0)
			{
				direction = (points[1] - points[0]);
				perpendicular = - new Vector2(-direction.y, direction.x);
				perpendicular.Normalize();
			}
			else if(i == length - 1)
			{
				direction = (points[i] - points[i - 1]);
				perpendicular = - new Vector2(-direction.y, direction.x);
				perpendicular.Normalize();
			}
			else
			{
				//turning point
				Vector2 pointA = points[i - 1];
				Vector2 pointB = points[i];
				Vector2 pointC = points[i + 1];
				
				Vector2 AB_Vector = (pointA - pointB).normalized;
				Vector2 BC_Vector = (pointC - pointB).normalized;
				
				Vector2 AB_Position = pointB + AB_Vector;
				Vector2 BC_Position = pointB + BC_Vector;
				
				Vector2 AB_BC_Vector = (BC_Position - AB_Position).normalized;
				
				Vector2 normal = Vector3.Cross(AB_BC_Vector, Vector3.forward).normalized;
				
				perpendicular = normal;
				
				if(perpendicular.magnitude > MaximumNormalLengthInEdgeColliderGeneration)
				{
					perpendicular *= MaximumNormalLengthInEdgeColliderGeneration / perpendicular.magnitude;
				}
			}
			
			Vector3 normalizedPerpendicular = perpendicular.normalized;
			
			if(i == 0)
			{
				// Here the given end normals are flipped when they point against the computed
				// perpendicular, which keeps the end offsets on the same side as the inner points.
				if(Vector2.Dot(startNormal, perpendicular) < 0)
				{
					startNormal = -startNormal;
				}
				normalizedPerpendicular = startNormal;
			}
			else if(i == points.Length - 1)
			{
				if(Vector2.Dot(endNormal, perpendicular) < 0)
				{
					endNormal = -endNormal;
				}
				normalizedPerpendicular = endNormal;
			}
			
			if(UsePointsAsCenter)
			{
				finalPoints[i] = finalPoints[i] + (normalizedPerpendicular * GeneratedThickness * 0.5f);
				finalPoints[i + length] = finalPoints[i + length] - (normalizedPerpendicular * GeneratedThickness * 0.5f);
			}
			else
			{
				finalPoints[i] = finalPoints[i] + (normalizedPerpendicular * GeneratedThickness);
			}

			// U runs from 0 at the first point to uvScale.x at the last; 5 points with uvScale.x
			// of 2 give 0, 0.5, 1, 1.5 and 2. The first copy gets V 0 and the second gets V
			// uvScale.y.
			float x = ((float)uvScale.x) * ((float)i) / ((float)length - 1);

			uv[i] = new Vector2(x, 0);
			uv[i + length] = new Vector2(x, uvScale.y);
		}
		// newVertices takes the outline order, while the mesh keeps finalPoints in side order.
		for(int i = 0; i < length; i++)
		{
			newVertices[i] = finalPoints[i];
			newVertices[i + length] = finalPoints[finalPoints.Length - 1 - i];
		}
		// Each segment i makes two triangles from i and i+1 on the first side and i+length and
		// i+length+1 on the second; with length 3, i=0 gives 0,1,3 and 3,1,4.
		for(int i = 0; i < length - 1; i++)
		{
			int increments = 6 * i;
			tris[increments] = i;
			tris[increments + 1] = i + 1;
			tris[increments + 2] = i + length;
			tris[increments + 3] = i + length;
			tris[increments + 4] = i + 1;
			tris[increments + 5] = i + length + 1;
		}

		System.Array.Reverse(tris);
		{
			// Only the first triangle is tested. If cross(B−A, C−A) has a positive z, the array is
			// reversed back, so that triangle's normal never ends with a positive z.
			Vector3 pointA, pointB, pointC;
			pointA = finalPoints[tris[0]];
			pointB = finalPoints[tris[1]];
			pointC = finalPoints[tris[2]];
			Vector3 tempDirection = pointB - pointA;
			Vector3 tempPerpendicular = pointC - pointA;
			Vector3 finalNormal = Vector3.Cross(tempDirection, tempPerpendicular);
			if(Vector3.Dot(finalNormal, Vector3.forward) > 0)
			{
				System.Array.Reverse(tris);
			}
		}
		
		// Reverses every triangle's winding once more, which turns the strip to face the other
		// way.
		if(ShouldReverseIndices)
		{
			System.Array.Reverse(tris);
		}

		Mesh tempMesh = new Mesh();
		tempMesh.name = "CustomLineRendererMesh";
		tempMesh.vertices = finalPoints;
		tempMesh.triangles = tris;
		tempMesh.uv = uv;
		tempMesh.RecalculateNormals();
		tempMesh.RecalculateBounds();
		return tempMesh;
	}
	
	/// <summary>
	/// Returns the mean position, so (0,0,0) and (2,4,0) give (1,2,0).
	/// </summary>
	Vector3 CalculateCenterPosition(Vector3[] positions)
	{
		if(positions == null)
		{
			Debug.LogError("Positions Array is null");
			return Vector3.zero;
		}
		if(positions.Length == 0)
		{
			Debug.LogError("Positions Array is empty");
			return Vector3.zero;
		}
		
		Vector3 sumTotal = Vector3.zero;
		for(int i = 0; i < positions.Length; i++)
		{
			sumTotal += positions[i];
		}

		return sumTotal / (float)positions.Length;
	}
}
