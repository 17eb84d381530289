/*
 * Builds an arc from Radius, the two angles and Width, and turns it into a PolygonCollider2D path,
 * a MeshFilter mesh, or both; it also adds or removes a MeshRenderer. Generate samples the arc's
 * centre line and passes it with the start and end directions to the sibling
 * VerticesToMeshGeneration2D, after setting its GeneratedThickness to Width. The gizmos draw the
 * centre arc plus arcs Width/2 inside and outside it at the transform's world position.
 */
using UnityEngine;

[RequireComponent( typeof( VerticesToMeshGeneration2D ) )]
public class ProceduralArcGenerator : MonoBehaviour
{
	#region serialized fields
	//-------
	// Generation Properties
	[Header( "Generation Properties" )]
	public float StartAngle;
	[Header( "Delete PolygonCollider on your own!" )]
	public bool IsUsingPolygonCollider = true;
	[Header( "Note: Delete MeshFilter" )]
	public bool IsGeneratingMesh = true;
	[Header( "If true, will add MeshRenderer, if false will remove it on generate" )]
	public bool AddMeshRenderer = true;
	public float EndAngle = 90;
	public float Radius = 1.0f;
	public int PointCount = 10;
	public float Width = 1.0f;
	public Vector2 UvScale = new Vector2(1, 1);
	//-------
	// Gizmo Properties
	[Header( "Gizmo Properties" )]
	public Color GizmosColorInner = Color.green;
	public Color GizmosColorRadius = Color.yellow;
	public Color GizmosColorOuter = Color.red;
	#endregion
	
	#region private fields
	private VerticesToMeshGeneration2D _v2MGen2D;
	private Transform _myTransform;
	private PolygonCollider2D _myPolygonCollider;
	private MeshFilter _meshFilter;
	#endregion
	
	#region public properties

	/// <summary>
	/// Cached after the first lookup; unlike the collider and filter properties it never adds the
	/// component.
	/// </summary>
	public VerticesToMeshGeneration2D V2MGen2D
	{
		get
		{
			if (_v2MGen2D == null)
			{
				_v2MGen2D = GetComponent<VerticesToMeshGeneration2D>();
			}

			return _v2MGen2D;
		}
	}

	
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
	
	/// <summary>
	/// Found or added on first access, so merely reading this property can add a PolygonCollider2D
	/// to the object.
	/// </summary>
	public PolygonCollider2D MyPolygonCollider
	{
		get
		{
			if( _myPolygonCollider == null )
			{
				_myPolygonCollider = GetComponent<PolygonCollider2D>();
				if( _myPolygonCollider == null )
				{
					_myPolygonCollider = gameObject.AddComponent<PolygonCollider2D>();
				}
			}
			return _myPolygonCollider;
		}
	}
	
	public MeshFilter MyMeshFilter
	{
		get
		{
			if( _meshFilter == null )
			{
				_meshFilter = GetComponent<MeshFilter>();
				if( _meshFilter == null )
				{
					_meshFilter = gameObject.AddComponent<MeshFilter>();
				}
			}
			return _meshFilter;
		}
	}
	#endregion
	
	#region public methods

	/// <summary>
	/// Same end-inclusive sampling as ProceduralArcEdgeColliderGenerator.GetRadialPoints, returning
	/// Vector3 points.
	/// </summary>
	public static Vector3[] GetRadialPoints(Vector3 centerPosition, int pointCount, float startAngle, float endAngle, float radius)
	{
		// minimum count: 2
		if (pointCount < 2)
		{
			pointCount = 2;
		}
        
        Vector3[] vertices = new Vector3[pointCount];
        
		for( int i = 0; i < pointCount; i++ )
		{
            float angle = Mathf.Lerp(startAngle, endAngle, (float) i / (pointCount - 1));
            vertices[i] = centerPosition + ((Vector2Extension.AngleDegreesToNormalizedVector3(angle)) * radius);
		}
		
		return vertices;
	}
	
	public void Generate()
	{
		// minimum count: 2
		if( PointCount < 2 )
		{
			PointCount = 2;
		}
		
		Vector3[] vertices = GetRadialPoints( Vector3.zero, PointCount, StartAngle, EndAngle, Radius );
		
		// With IsUsingPolygonCollider alone only the collider path is made. With IsGeneratingMesh
		// a mesh is made, plus the path when IsUsingPolygonCollider is also set. With both false
		// no geometry is generated. Only path 0 is overwritten; other paths keep their points.
		if( IsUsingPolygonCollider && ! IsGeneratingMesh )
		{
			V2MGen2D.GeneratedThickness = Width;
			Vector2[] pathPoints = V2MGen2D.CreatePolygonColliderPointsFromEdge( vertices, Vector2Extension.AngleDegreesToNormalizedVector3( StartAngle ), Vector2Extension.AngleDegreesToNormalizedVector3( EndAngle ) );
			MyPolygonCollider.SetPath( 0, pathPoints );
		}
		else if( IsGeneratingMesh )
		{
			V2MGen2D.GeneratedThickness = Width;
			Vector2[] pathPoints;
			Mesh generatedMesh = V2MGen2D.CreateMeshFromEdge( vertices, Vector2Extension.AngleDegreesToNormalizedVector3( StartAngle ), Vector2Extension.AngleDegreesToNormalizedVector3( EndAngle ), UvScale, out pathPoints );
			
			if( IsUsingPolygonCollider )
			{
				MyPolygonCollider.SetPath( 0, pathPoints );
			}

			// The old mesh is destroyed before the new one is assigned so repeated generation
			// leaves no orphaned meshes; this destroys whatever mesh the filter holds, including
			// one not made here.
			if( MyMeshFilter.sharedMesh != null )
			{
				DestroyImmediate( MyMeshFilter.sharedMesh );
				MyMeshFilter.sharedMesh = null;
			}
			
			// bring back new data
			MyMeshFilter.sharedMesh = generatedMesh;
		}

		if( AddMeshRenderer )
		{
			if( ! GetComponent<MeshRenderer>() )
			{
				gameObject.AddComponent(typeof(MeshRenderer));
			}
		}
		else
		{
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			if( meshRenderer != null )
			{
				// In play mode Destroy removes the renderer at the end of the frame. In edit mode
				// DestroyImmediate is used, and ExitGUI then throws to end the current IMGUI
				// event, so nothing after it runs in this call.
				if( Application.isPlaying )
				{
					Destroy( meshRenderer );
				}
				else
				{
					DestroyImmediate( meshRenderer );
					GUIUtility.ExitGUI();
				}
			}
		}
	}
	#endregion

	#region event functions

	private void OnDrawGizmos()
	{
		Gizmos.color = GizmosColorRadius;
		Vector3[] gizmosStartPoints = GetRadialPoints(MyTransform.position, PointCount, StartAngle, EndAngle, Radius);
		for (int i = 0; i < gizmosStartPoints.Length - 1; i++)
		{
			Gizmos.DrawLine(gizmosStartPoints[i], gizmosStartPoints[i + 1]);
		}

		// Inner and outer arcs sit Width/2 either side of Radius, e.g. Radius 1 and Width 1 give
		// radii 0.5 and 1.5.
		Gizmos.color = GizmosColorInner;
		gizmosStartPoints = GetRadialPoints(MyTransform.position, PointCount, StartAngle, EndAngle, Radius - Width * 0.5f);
		for (int i = 0; i < gizmosStartPoints.Length - 1; i++)
		{
			Gizmos.DrawLine(gizmosStartPoints[i], gizmosStartPoints[i + 1]);
		}

		Gizmos.color = GizmosColorOuter;
		gizmosStartPoints = GetRadialPoints(MyTransform.position, PointCount, StartAngle, EndAngle, Radius + Width * 0.5f);
		for (int i = 0; i < gizmosStartPoints.Length - 1; i++)
		{
			Gizmos.DrawLine(gizmosStartPoints[i], gizmosStartPoints[i + 1]);
		}
	}
	#endregion
}
