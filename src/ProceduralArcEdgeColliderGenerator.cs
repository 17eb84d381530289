/*
 * Samples points along a circular arc from StartAngle to EndAngle and, when Generate is called,
 * writes them as the points of the sibling EdgeCollider2D. OnDrawGizmos draws the same arc for
 * preview. Generate centres the arc at the origin, giving collider-local points, while the gizmo
 * centres it at the transform's world position.
 */
using UnityEngine;


[RequireComponent( typeof( UnityEngine.EdgeCollider2D ) )]
public class ProceduralArcEdgeColliderGenerator : MonoBehaviour
{
	#region serialized fields
	//-------
	// Generation Properties
	[Header( "Generation Properties" )]
	public float StartAngle;
	public float EndAngle = 90;
	public float Radius = 1.0f;
	public int PointCount = 10;
	//-------
	// Gizmo Properties
	[Header( "Gizmo Properties" )]
	public Color GizmosColorRadius = Color.red;
	#endregion
	
	#region private fields
	private Transform _myTransform;
	private EdgeCollider2D _myEdgeCollider;
	#endregion
	
	#region public properties
	public Transform MyTransform
	{
		get
		{
			if( _myTransform == null )
			{
				_myTransform = this.transform;
			}
			return _myTransform;
		}
	}
	
	public EdgeCollider2D MyEdgeCollider
	{
		get
		{
			if( _myEdgeCollider == null )
			{
				_myEdgeCollider = GetComponent<EdgeCollider2D>();
				if( _myEdgeCollider == null )
				{
					_myEdgeCollider = gameObject.AddComponent<EdgeCollider2D>();
				}
			}
			return _myEdgeCollider;
		}
	}
	#endregion
	
	#region public methods
	/// <summary>
	/// Angles are interpolated with i / (pointCount - 1), so both ends are included: 10 points from
	/// 0 to 90 step by 10°. Counts below 2 become 2, which avoids dividing by zero.
	/// </summary>
	public static Vector2[] GetRadialPoints( Vector3 centerPosition, int pointCount, float startAngle, float endAngle, float radius )
	{
		// minimum count: 2
		if( pointCount < 2 )
		{
			pointCount = 2;
		}

		Vector2[] vertices = new Vector2[ pointCount ];
		
		for( int i = 0; i < pointCount; i++ )
		{
            float angle = Mathf.Lerp( startAngle, endAngle, (float)i / ( pointCount - 1 ) );
            vertices[ i ] = centerPosition + ((Vector2Extension.AngleDegreesToNormalizedVector3(angle)) * radius);
		}
		
		return vertices;
	}
	
	public void Generate()
	{
		// minimum count: 2
		if( PointCount < 2 )
		{
			// Clamping writes back to the serialized field, unlike the local clamp in
			// GetRadialPoints.
			PointCount = 2;
		}
		
		Vector2[] vertices = GetRadialPoints( Vector3.zero, PointCount, StartAngle, EndAngle, Radius );
		
		MyEdgeCollider.points = vertices;
	}
	#endregion

	#region event functions
	private void OnDrawGizmos()
	{
		Gizmos.color = GizmosColorRadius;
		Vector2[] gizmosStartPoints = GetRadialPoints( MyTransform.position, PointCount, StartAngle, EndAngle, Radius );
		for( int i = 0; i < gizmosStartPoints.Length - 1; i++ )
		{
			Gizmos.DrawLine( gizmosStartPoints[ i ], gizmosStartPoints[ i+1 ] );
		}
	}
	#endregion
}
