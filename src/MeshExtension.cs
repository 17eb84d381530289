/*
 * Turns 2D collider shapes and point paths into Unity meshes and offset point lists, and picks
 * random points on mesh surfaces. The open-path offset, the loop offset and the thickness-based
 * edge strip share one corner rule. Each point moves along the bisector of its neighbouring
 * segments, divided by the cosine to that segment's perpendicular so the perpendicular distance
 * stays constant. The result is capped by the shared static
 * MaximumNormalLengthInEdgeColliderGeneration. Collider meshes are filled from fresh vertex,
 * triangle and UV arrays, with vertices assigned before triangles and normals and bounds
 * recalculated. No method alters its inputs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public static class MeshExtension
{
	/// <summary>
	/// Shared cap on the corner scale factor, applied before multiplying by thickness, so a corner
	/// point moves at most this many thicknesses (5 by default). Sharp corners need it: at a 10°
	/// turn-back the unclamped factor 1/sin(5°) is about 11.5. Being static, a change affects every
	/// caller.
	/// </summary>
	public static float MaximumNormalLengthInEdgeColliderGeneration = 5f;

	/// <summary>
	/// Offsets an open polyline by thickness to the right of its direction of travel (the clockwise
	/// perpendicular). For example (0,0),(1,0),(1,1) with thickness 1 gives (0,-1),(2,-1),(2,1).
	/// Endpoints use the plain perpendicular of their single segment and mid points the mitred
	/// bisector. Needs at least two points; an empty array returns empty.
	/// </summary>
	public static Vector2[] GetExpandedPoints( Vector2[] edgeColliderPoints, float thickness )
	{
		int pointCount = edgeColliderPoints.Length;	// no duplication on the last point for an open path
		Vector2[] geometryPoints = new Vector2[ pointCount ];
		Array.Copy( edgeColliderPoints, geometryPoints, pointCount );

		for( int i = 0; i < pointCount; i++ )
		{
			Vector2 toNextPos;
			Vector2 normal;
			if( i == 0 )	// first point
			{
				toNextPos = edgeColliderPoints[ 1 ] - edgeColliderPoints[ 0 ];
				// (y, -x) is the segment direction turned 90° clockwise, so a path heading along
				// +x is offset towards -y.
				normal = -(new Vector2( -toNextPos.y, toNextPos.x ));
				normal.Normalize();
			}
			else if( i == pointCount - 1 )	// last point
			{
				toNextPos = edgeColliderPoints[ i ] - edgeColliderPoints[ i - 1 ];
				normal = -(new Vector2( -toNextPos.y, toNextPos.x ));
				normal.Normalize();
			}
			else	// mid points
			{
				Vector2 backPos = edgeColliderPoints[ i - 1 ];
				Vector2 currentPos = edgeColliderPoints[ i ];
				Vector2 forwardPos = edgeColliderPoints[ i + 1 ];
				Vector2 toBack = backPos - currentPos;
				Vector2 toForward = forwardPos - currentPos;
				// At a mid point the offset runs along the bisector of the two neighbour
				// directions. If the path continues straight on, the sum is zero, so the
				// perpendicular of the incoming segment is used instead.
				toNextPos = ( toBack.normalized + toForward.normalized ).normalized ; // normalized sum of normalized vectors is a normal vector
				// This is the clockwise turn of the incoming direction, the same side as the
				// endpoint normals: for (0,0),(1,0),(2,0) the middle point gets (0,-1).
				if( toNextPos == Vector2.zero ) toNextPos = new Vector2( -toBack.y, toBack.x ).normalized;

				normal = toNextPos; // copy normal vectot of two normalized direction vectors
				normal.Normalize();

				Vector2 directionFromBackToCurrent = currentPos - backPos;
				float maskForFrontAndBackPointStandsOnlyOneEdge = 1;
				// Unit perpendicular of the incoming segment, on the same right-hand side as the
				// endpoint normals.
				Vector2 directionFromBackToCurrentRotated90Degree = new Vector2( directionFromBackToCurrent.y, -directionFromBackToCurrent.x ).normalized;

				// Dividing by the cosine between bisector and segment perpendicular keeps both
				// neighbouring offset segments one thickness from the path, and a negative cosine
				// flips a bisector pointing to the left. In the example (0,0),(1,0),(1,1) at
				// (1,0): bisector (-0.707,0.707), perpendicular (0,-1), dot -0.707, so normal
				// becomes (1,-1).
				normal *= maskForFrontAndBackPointStandsOnlyOneEdge * (1 / Vector2.Dot( directionFromBackToCurrentRotated90Degree, toNextPos.normalized ));

				// Shortens the vector to the cap while keeping its direction, e.g. a factor of
				// 11.5 becomes 5.
				if( normal.magnitude > MaximumNormalLengthInEdgeColliderGeneration )
				{
					normal *= MaximumNormalLengthInEdgeColliderGeneration / normal.magnitude;
				}
			}

			geometryPoints[ i ] += normal * thickness;
		}

		return geometryPoints;
	}



	/// <summary>
	/// Closed-loop counterpart: every point uses its wrapped neighbours, and offsets go to the left
	/// of the direction of travel, the opposite side from GetExpandedPoints. For a
	/// counter-clockwise loop a positive thickness pulls points inward: square
	/// (0,0),(1,0),(1,1),(0,1) with thickness 0.1 moves (0,0) to (0.1,0.1).
	/// </summary>
	public static Vector2[] GetExpandedPointsLoop( this Vector2[] sourceLoopPoints, float thickness )
	{
		int pointCount = sourceLoopPoints.Length;
		Vector2[] geometryPoints = new Vector2[ pointCount ];
		Array.Copy( sourceLoopPoints, geometryPoints, pointCount );

		for( int i = 0; i < pointCount; i++ )
		{
			Vector2 backPos = sourceLoopPoints[ ( i - 1 + pointCount ) % pointCount ];	// modulo value it not negative by using (i - 1 + sourceLoopPoints.Length) instead of (i - 1)
			Vector2 currentPos = sourceLoopPoints[ i ];
			// Wraps the last point's forward neighbour to index 0.
			Vector2 forwardPos = sourceLoopPoints[ ( i + 1 ) % pointCount ];
			Vector2 toBack = backPos - currentPos;
			Vector2 toForward = forwardPos - currentPos;
			Vector2 toNextPos = ( toBack.normalized + toForward.normalized ).normalized ; // normalized sum of normalized vectors is a normal vector
			// The straight-run fallback here is the left-hand perpendicular of the incoming
			// direction, matching the reference perpendicular below.
			if( toNextPos == Vector2.zero ) toNextPos = new Vector2( toBack.y, -toBack.x ).normalized;

			Vector2 normal = toNextPos; // copy normal vectot of two normalized direction vectors
			normal.Normalize();

			Vector2 directionFromBackToCurrent = currentPos - backPos;
			float maskForFrontAndBackPointStandsOnlyOneEdge = 1;
			// Left-hand unit perpendicular; the division below orients and lengthens the bisector
			// against it.
			Vector2 directionFromBackToCurrentRotated90Degree = new Vector2( -directionFromBackToCurrent.y, directionFromBackToCurrent.x ).normalized;

			normal *= maskForFrontAndBackPointStandsOnlyOneEdge * (1 / Vector2.Dot( directionFromBackToCurrentRotated90Degree, toNextPos.normalized ));

			if( normal.magnitude > MaximumNormalLengthInEdgeColliderGeneration )
			{
				normal *= MaximumNormalLengthInEdgeColliderGeneration / normal.magnitude;
			}

			geometryPoints[ i ] += normal * thickness;
		}

		return geometryPoints;
	}



	/// <summary>
	/// Every triangle is equally likely whatever its area; RandomMeshPointWeighted takes areas into
	/// account.
	/// </summary>
	public static Vector3 RandomMeshPoint( this Mesh mesh )
	{
		int[] indices = mesh.triangles;
		Vector3[] vertices = mesh.vertices;
		
		// 1. select a random triangle in the mesh
		int triangleIndex = UnityEngine.Random.Range( 0, indices.Length );
		// Rounds down to the first index of a triangle: with 12 indices a draw of 7 gives 6, the
		// third triangle. The integer Range excludes indices.Length, so triangleIndex + 2 stays in
		// range.
		triangleIndex -= triangleIndex % 3;
		
		// 2. Get triangle vertices
		Vector3 p1 = vertices[ indices[ triangleIndex ] ];
		Vector3 p2 = vertices[ indices[ triangleIndex + 1 ]];
		Vector3 p3 = vertices[ indices[ triangleIndex + 2 ]];
		
		// 3. Select a random point inside this triangle
		// This means a random interpolation of edges
		
		// a point in the p1p2 edge
		Vector3 p12 = Vector3.Lerp( p1, p2, UnityEngine.Random.value );
		
		// Interpolation of p12p3
		return Vector3.Lerp( p12, p3, UnityEngine.Random.value );
	}
	
	/// <summary>
	/// Chooses a triangle with probability proportional to surfaces[i], which must hold one value
	/// per triangle in mesh.triangles order, with totalSurface as their sum. Each value is
	/// subtracted until the draw is used up: surfaces 2, 3, 5 and a draw of 4.5 leave 2.5 then
	/// -0.5, picking triangle 1 (index 3).
	/// </summary>
	public static Vector3 RandomMeshPointWeighted( this Mesh mesh, List<float> surfaces, float totalSurface )
	{
		// 1. select a random triangle in the mesh
		float surface = UnityEngine.Random.Range( 0, totalSurface );
		// If the draw is never used up, e.g. totalSurface above the real sum, this stays 0 and the
		// first triangle is used.
		int triangleIndex = 0;
		for( int i = 0; i < surfaces.Count; i++ )
		{
			surface -= surfaces[ i ];
			if( surface <= 0 )
			{
				triangleIndex = i * 3;
				break;
			}
		}
		
		int[] indices = mesh.triangles;
		Vector3[] vertices = mesh.vertices;
		
		// 2. Get triangle vertices
		Vector3 p1 = vertices[ indices[ triangleIndex ] ];
		Vector3 p2 = vertices[ indices[ triangleIndex + 1 ]];
		Vector3 p3 = vertices[ indices[ triangleIndex + 2 ]];
		
		// 3. Select a random point inside this triangle
		// This means a random interpolation of edges
		
		// a point in the p1p2 edge
		Vector3 p12 = Vector3.Lerp( p1, p2, UnityEngine.Random.value );
		
		// Interpolation of p12p3
		return Vector3.Lerp( p12, p3, UnityEngine.Random.value );
	}

	/// <summary>
	/// Builds a separate Mesh from fresh arrays of vertices and triangles, plus colors, uv, uv2,
	/// normals and tangents when the source has them; absent channels are assigned as null. Present
	/// channels are copied with vertexCount elements, so each must hold at least that many.
	/// </summary>
	public static Mesh DuplicateMesh( Mesh sharedMesh, bool recalculateNormals = false )
	{
		Mesh mesh = new Mesh();

		int vertexCount = sharedMesh.vertexCount;

		Vector3[] _vertices = new Vector3[ vertexCount ];
		System.Array.Copy( sharedMesh.vertices, _vertices, vertexCount );

		int[] _triangles = new int[ sharedMesh.triangles.Length ];
		System.Array.Copy( sharedMesh.triangles, _triangles, _triangles.Length );

		Color[] _colors = null;
		if( sharedMesh.colors != null && sharedMesh.colors.Length > 0 )
		{
			_colors = new Color[ vertexCount ];
			System.Array.Copy( sharedMesh.colors, _colors, vertexCount );
		}

		Vector2[] _uv = null;
		if( sharedMesh.uv != null && sharedMesh.uv.Length > 0 )
		{
			_uv = new Vector2[ vertexCount ];
			System.Array.Copy( sharedMesh.uv, _uv, vertexCount );
		}

		Vector2[] _uv2 = null;
		if( sharedMesh.uv2 != null && sharedMesh.uv2.Length > 0 )
		{
			_uv2 = new Vector2[ vertexCount ];
			System.Array.Copy( sharedMesh.uv2, _uv2, vertexCount );
		}

		Vector3[] _normals = null;
		if( sharedMesh.normals != null && sharedMesh.normals.Length > 0 )
		{
			_normals = new Vector3[ vertexCount ];
			System.Array.Copy( sharedMesh.normals, _normals, vertexCount );
		}

		Vector4[] _tangents = null;
		if( sharedMesh.tangents != null && sharedMesh.tangents.Length > 0 )
		{
			_tangents = new Vector4[ vertexCount ];
			System.Array.Copy( sharedMesh.tangents, _tangents, vertexCount );
		}

		// Vertices go in before triangles because Unity checks triangle indices against the
		// current vertex count when triangles are assigned.
		mesh.vertices = _vertices;
		mesh.triangles = _triangles;
		mesh.colors = _colors;
		mesh.uv = _uv;
		mesh.uv2 = _uv2;
		mesh.normals = _normals;
		mesh.tangents = _tangents;
		// Bounds come from the source rather than being recalculated; RecalculateNormals below
		// overwrites any copied normals.
		mesh.bounds = sharedMesh.bounds;

		if( recalculateNormals )
		{
			mesh.RecalculateNormals();
		}

		return mesh;
	}

	/// <summary>
	/// Triangulates every path of the collider and merges them into one mesh in collider-local
	/// space, shifted by the collider offset. UVs are the raw path points, without the offset.
	/// </summary>
	public static Mesh GetMesh( this PolygonCollider2D polyCollider, bool shouldReverseIndices = false )
	{
		List<Vector3> newVertices = new List<Vector3>();
		List<int> newTriangles = new List<int>();
		List<Vector2> newUV = new List<Vector2>();

		for( int pathIndex = 0; pathIndex < polyCollider.pathCount; pathIndex++ )
		{
			Vector2[] colliderPoints = polyCollider.GetPath( pathIndex );

			Triangulator tr = new Triangulator( colliderPoints );
			int[] triangleIndices = tr.Triangulate();

			Vector3[] tmpVertices = new Vector3[ colliderPoints.Length ];
			Vector2[] tmpUV = new Vector2[ tmpVertices.Length ];

			for( int i = 0; i < colliderPoints.Length; i++ )
			{
				tmpVertices[ i ] = (Vector3)polyCollider.offset + new Vector3( colliderPoints[ i ].x, colliderPoints[ i ].y, 0.0f );
				tmpUV[ i ] = colliderPoints[ i ];
			}

			// Each path's indices start at 0, so they are shifted by the vertices already
			// gathered: if path 0 had 5 points, index 0 of path 1 becomes 5. This must run before
			// the path's own vertices are added.
			for( int i = 0; i < triangleIndices.Length; i++ )
			{
				triangleIndices[ i ] += newVertices.Count;
			}

			newTriangles.AddRange( triangleIndices );
			newVertices.AddRange( tmpVertices );
			newUV.AddRange( tmpUV );
		}

		// Reversing the whole list flips each triangle's winding, since it consists of complete
		// triples, and also reverses triangle order.
		if( shouldReverseIndices )
		{
			newTriangles.Reverse();
		}

		Mesh mesh = new Mesh();
		mesh.name = "PolygonCollider2DMesh";

		mesh.vertices = newVertices.ToArray();
		mesh.triangles = newTriangles.ToArray();
		mesh.uv = newUV.ToArray();

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// Builds a strip along the edge points: vertices 0..n-1 are the moved row, n..2n-1 the other
	/// row, and segment i gives triangles (i, i+1, i+n) and (i+n, i+1, i+n+1). Offsets use the same
	/// mitred right-hand normals as GetExpandedPoints. Needs at least two points.
	/// </summary>
	public static Mesh GetMesh( this EdgeCollider2D edgeCollider, float thickness, bool useEdgeAsCenter = false, bool shouldReverseIndices = false )
	{
		// e.g.
		// point count: n = 4
        // A    B    C    D
        // E    F    G    H

        // new triangle for top plane: 6 * ( n - 1 ) elements on int array:
        // A, E, B, 
        // B, E, F, 
        // B, F, C, 
        // C, F, G, 
        // C, G, D, 
        // D, G, H,
		//
		//
		// implement: based on edgeCollider.points, emphasis new points from the original point list with multiplication of n.
		Vector2[] sourceList = edgeCollider.points;
		int pointCount = sourceList.Length;

		Vector2[] sourcePointsPart1 = new Vector2[ pointCount ];
		Array.Copy( sourceList, sourcePointsPart1, pointCount );

		// The points are held twice: the first half is moved by the normal, the second half forms
		// the other side of the strip.
		Vector2[] sourcePoints = new Vector2[ pointCount * 2 ];
		Array.Copy( sourcePointsPart1, 0, sourcePoints, 0, pointCount );
		Array.Copy( sourcePointsPart1, 0, sourcePoints, pointCount, pointCount );

		for( int i = 0; i < pointCount; i++ )
		{
			Vector2 toNextPos;
			Vector2 normal;
			if( i == 0 )	// first point
			{
				toNextPos = sourceList[ 1 ] - sourceList[ 0 ];
				normal = -(new Vector2( -toNextPos.y, toNextPos.x ));
				normal.Normalize();
			}
			else if( i == pointCount - 1 )	// last point
			{
				toNextPos = sourceList[ i ] - sourceList[ i - 1 ];
				normal = -(new Vector2( -toNextPos.y, toNextPos.x ));
				normal.Normalize();
			}
			else
			{
				Vector2 backPos = sourceList[ i - 1 ];
				Vector2 currentPos = sourceList[ i ];
				Vector2 forwardPos = sourceList[ i + 1 ];
				Vector2 toBack = backPos - currentPos;
				Vector2 toForward = forwardPos - currentPos;
				toNextPos = ( toBack.normalized + toForward.normalized ).normalized ; // normalized sum of normalized vectors is a normal vector
				if( toNextPos == Vector2.zero ) toNextPos = new Vector2( -toBack.y, toBack.x ).normalized;

				normal = toNextPos; // copy normal vectot of two normalized direction vectors
				normal.Normalize();

				Vector2 directionFromBackToCurrent = currentPos - backPos;
				float maskForFrontAndBackPointStandsOnlyOneEdge = 1;
				Vector2 directionFromBackToCurrentRotated90DegreeNormalized = new Vector2( directionFromBackToCurrent.y, -directionFromBackToCurrent.x ).normalized;

				normal *= maskForFrontAndBackPointStandsOnlyOneEdge * (1 / Vector2.Dot( directionFromBackToCurrentRotated90DegreeNormalized, toNextPos.normalized ));

				if( normal.magnitude > MaximumNormalLengthInEdgeColliderGeneration)
				{
					normal *= MaximumNormalLengthInEdgeColliderGeneration / normal.magnitude;
				}
			}

			// With useEdgeAsCenter and thickness 1, a point (0,0) with normal (0,-1) becomes
			// (0,-0.5) in the first row and (0,0.5) in the second.
			if( useEdgeAsCenter )
			{
				sourcePoints[ i ] += normal * thickness * 0.5f;
				sourcePoints[ i + pointCount ] -= normal * thickness * 0.5f;
			}
			else
			{
				sourcePoints[ i ] += normal * thickness;
			}
		}


		//
		// TRIANGLES
		int[] triangles = new int[ 6 * ( pointCount - 1 ) ];

		for( int i = 0; i < pointCount - 1; i++ )
		{
			int trianglesIndexStartForThisPart = (i * 6);
			triangles[ trianglesIndexStartForThisPart + 0 ] = i;
			triangles[ trianglesIndexStartForThisPart + 1 ] = ( i + 1 );
			triangles[ trianglesIndexStartForThisPart + 2 ] = ( i ) + pointCount;
			triangles[ trianglesIndexStartForThisPart + 3 ] = ( i ) + pointCount;
			triangles[ trianglesIndexStartForThisPart + 4 ] = ( i + 1 );
			triangles[ trianglesIndexStartForThisPart + 5 ] = ( i ) + pointCount + 1;
		}

		// After this reversal the first three indices are the last segment's second triangle with
		// its order flipped, which is the triangle the winding test inspects.
		Array.Reverse( triangles );
		Vector3[] vertices = new Vector3[ sourcePoints.Length ];
		Vector2[] uv = new Vector2[ sourcePoints.Length ];

		for( int i = 0; i < sourcePoints.Length; i++ )
		{
			vertices[ i ] = (Vector3)edgeCollider.offset + new Vector3( sourcePoints[ i ].x, sourcePoints[ i ].y, 0.0f );
			// UVs use strip coordinates before edgeCollider.offset is added.
			uv[ i ] = sourcePoints[ i ];
		}

		// determine cw or ccw and adjust based on default forward Vector3.forward
		Vector3 zeroPoint = vertices[ triangles[ 0 ] ];
		Vector3 onePoint = vertices[ triangles[ 1 ] ];
		Vector3 twoPoint = vertices[ triangles[ 2 ] ];

		Vector3 vectorZeroToOne = onePoint - zeroPoint;
		Vector3 vectorZeroToTwo = twoPoint - zeroPoint;

		Vector3 normalToPoints = Vector3.Cross( vectorZeroToOne, vectorZeroToTwo );	// cross result vector is orthogonal to both vectors

		// Only the first triangle is tested, and the result applies to all. Example: points
		// (0,0),(1,0), thickness 1 give rows (0,-1),(1,-1) and (0,0),(1,0); the first triangle is
		// 3,1,2, whose cross product has z -1, so nothing is reversed.
		if( Vector3.Dot( normalToPoints, Vector3.forward ) > 0 )
		{
			Array.Reverse( triangles );
		}

		if( shouldReverseIndices )
		{
			Array.Reverse( triangles );
		}

		Mesh mesh = new Mesh();
		mesh.name = "EdgeCollider2DMesh";

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// Same strip, but every point moves by the one vector offset instead of a per-point normal, so
	/// corners are not mitred and the strip's width depends on each segment's direction. This
	/// parameter is separate from edgeCollider.offset, which is still added to the vertices.
	/// Without a provisional reversal, the winding test inspects triangle (0, 1, n).
	/// </summary>
	public static Mesh GetMesh( this EdgeCollider2D edgeCollider, Vector2 offset, bool useEdgeAsCenter = false, bool shouldReverseIndices = false )
	{
		// e.g.
		// point count: n = 4
        // A    B    C    D
        // E    F    G    H

        // new triangle for top plane: 6 * ( n - 1 ) elements on int array:
        // A, E, B, 
        // B, E, F, 
        // B, F, C, 
        // C, F, G, 
        // C, G, D, 
        // D, G, H,
		//
		//
		// implement: based on edgeCollider.points, emphasis new points from the original point list with multiplication of n.
		Vector2[] sourceList = edgeCollider.points;
		int pointCount = sourceList.Length;

		Vector2[] sourcePointsPart1 = new Vector2[ pointCount ];
		Array.Copy( sourceList, sourcePointsPart1, pointCount );

		Vector2[] sourcePoints = new Vector2[ pointCount * 2 ];
		Array.Copy( sourcePointsPart1, 0, sourcePoints, 0, pointCount );
		Array.Copy( sourcePointsPart1, 0, sourcePoints, pointCount, pointCount );

		for( int i = 0; i < pointCount; i++ )
		{
			if( useEdgeAsCenter )
			{
				// The rows sit at +offset/2 and -offset/2, e.g. offset (0,1) puts them at y+0.5
				// and y-0.5.
				sourcePoints[ i ] += offset * 0.5f;
				sourcePoints[ i + pointCount ] -= offset * 0.5f;
			}
			else
			{
				sourcePoints[ i ] += offset;
			}
		}


		//
		// TRIANGLES
		int[] triangles = new int[ 6 * ( pointCount - 1 ) ];

		for( int i = 0; i < pointCount - 1; i++ )
		{
			int trianglesIndexStartForThisPart = (i * 6);
			triangles[ trianglesIndexStartForThisPart + 0 ] = i;
			triangles[ trianglesIndexStartForThisPart + 1 ] = ( i + 1 );
			triangles[ trianglesIndexStartForThisPart + 2 ] = ( i ) + pointCount;
			triangles[ trianglesIndexStartForThisPart + 3 ] = ( i ) + pointCount;
			triangles[ trianglesIndexStartForThisPart + 4 ] = ( i + 1 );
			triangles[ trianglesIndexStartForThisPart + 5 ] = ( i ) + pointCount + 1;
		}

		Vector3[] vertices = new Vector3[ sourcePoints.Length ];
		Vector2[] uv = new Vector2[ sourcePoints.Length ];

		for( int i = 0; i < sourcePoints.Length; i++ )
		{
			vertices[ i ] = (Vector3)edgeCollider.offset + new Vector3( sourcePoints[ i ].x, sourcePoints[ i ].y, 0.0f );
			uv[ i ] = sourcePoints[ i ];
		}

		// determine cw or ccw and adjust based on default forward Vector3.forward
		Vector3 zeroPoint = vertices[ triangles[ 0 ] ];
		Vector3 onePoint = vertices[ triangles[ 1 ] ];
		Vector3 twoPoint = vertices[ triangles[ 2 ] ];

		Vector3 vectorZeroToOne = onePoint - zeroPoint;
		Vector3 vectorZeroToTwo = twoPoint - zeroPoint;

		Vector3 normalToPoints = Vector3.Cross( vectorZeroToOne, vectorZeroToTwo );	// cross result vector is orthogonal to both vectors

		if( Vector3.Dot( normalToPoints, Vector3.forward ) > 0 )
		{
			Array.Reverse( triangles );
		}

		if( shouldReverseIndices )
		{
			Array.Reverse( triangles );
		}

		Mesh mesh = new Mesh();
		mesh.name = "EdgeCollider2DMesh";

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uv;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// Quad matching the box in collider-local space, ignoring the transform; vertex order is
	/// top-left, top-right, bottom-left, bottom-right. UVs copy each vertex's x and y, offset
	/// included.
	/// </summary>
	public static Mesh GetMesh( this BoxCollider2D boxCollider, bool shouldReverseIndices = false )
	{
		// e.g.
		// point count: n = 4
		// 0    1
		// 2    3

		Vector2 halfSize = boxCollider.size * 0.5f;
		Vector2 offset = boxCollider.offset;
		Vector2 right = Vector2.right;
		Vector2 up = Vector2.up;

		Vector3[] _vertices = new Vector3[]
		{
			offset - halfSize.x * right + halfSize.y * up,
			offset + halfSize.x * right + halfSize.y * up,
			offset - halfSize.x * right - halfSize.y * up,
			offset + halfSize.x * right - halfSize.y * up
		};

		Vector2[] _uv = new Vector2[ _vertices.Length ];

		for( int i = 0; i < _vertices.Length; i++ )
		{
			_uv[ i ] = _vertices[ i ];
		}

		// The two triangles share the top-right to bottom-left diagonal (vertices 1 and 2).
		int[] _triangles = new int[]
		{
			0,1,2,
			2,1,3
		};

		if( shouldReverseIndices )
		{
			Array.Reverse( _triangles );
		}

		Mesh mesh = new Mesh();
		mesh.name = "BoxCollider2DMesh";

		mesh.vertices = _vertices;
		mesh.triangles = _triangles;
		mesh.uv = _uv;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// World-space variant: size is scaled by the transform's localScale, and corners are laid
	/// along its world right and up axes around its world position. The collider offset is added
	/// without rotation or scale. Example: size (2,2), localScale (3,1), unrotated at (10,0), no
	/// offset gives x from 7 to 13 and y from -1 to 1.
	/// </summary>
	public static Mesh GetMeshTransformed( this BoxCollider2D boxCollider )
	{
		Vector2 halfSize = boxCollider.size * 0.5f;
		halfSize.Scale( boxCollider.transform.localScale );
		Vector2 offset = boxCollider.offset;
		Vector2 pivotRight = boxCollider.transform.right;
		Vector2 pivotUp = boxCollider.transform.up;
		Vector2 pivotPosition = boxCollider.transform.position;

		Vector3[] _vertices = new Vector3[]
		{
			offset + pivotPosition - halfSize.x * pivotRight + halfSize.y * pivotUp,
			offset + pivotPosition + halfSize.x * pivotRight + halfSize.y * pivotUp,
			offset + pivotPosition - halfSize.x * pivotRight - halfSize.y * pivotUp,
			offset + pivotPosition + halfSize.x * pivotRight - halfSize.y * pivotUp
		};

		Vector2[] _uv = new Vector2[ _vertices.Length ];

		for( int i = 0; i < _vertices.Length; i++ )
		{
			_uv[ i ] = _vertices[ i ];
		}

		Mesh mesh = new Mesh();
		mesh.name = "BoxCollider2DMesh";

		mesh.vertices = _vertices;
		mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
		mesh.uv = _uv;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}

	/// <summary>
	/// Builds a filled disc fan of pointCount rim vertices plus a centre vertex at index
	/// pointCount. The centre sits at the collider offset scaled by xScale and yScale; the rim uses
	/// only radius * radiusScale. Needs pointCount of at least 2.
	/// </summary>
	public static Mesh GetMesh( this CircleCollider2D circleCollider, float radiusScale = 1f, float xScale = 1f, float yScale = 1f, int pointCount = 96 )
	{
		// https://answers.unity.com/questions/301390/circle-collider-2d-radius.html
		float radius = circleCollider.radius * radiusScale;
		Vector2 offset = circleCollider.offset;
		offset.x *= xScale;
		offset.y *= yScale;
		Vector3[] _vertices = new Vector3[ pointCount + 1 ];
		_vertices[ pointCount ] = offset;

		for( int i = 0; i < pointCount; i++ )
		{
			// Dividing by pointCount - 1 puts the last rim point at 360°, on top of the first,
			// closing the fan; with 96 points the step is 360/95, about 3.79°.
			float angle = ( 360f * i / ( pointCount - 1 ) ) * Mathf.Deg2Rad;

			_vertices[ i ] = offset + ( new Vector2( Mathf.Cos( angle ), Mathf.Sin( angle ) ) * radius );
		}

		// pointCount - 1 triangles, each (i + 1, i, centre); with the rim running
		// counter-clockwise this gives a cross product with negative z, the sign the edge strip
		// meshes settle on.
		int[] _triangles = new int[ ( pointCount - 1 ) * 3 ];

		for( int i = 0; i < pointCount - 1; i++ )
		{
			_triangles[ i * 3 ] = ( i + 1 );
			_triangles[ i * 3 + 1 ] = ( i );
			_triangles[ i * 3 + 2 ] = pointCount;
		}

		Vector2[] _uv = new Vector2[ _vertices.Length ];

		// UVs equal the vertex positions, including the scaled offset.
		for( int i = 0; i < _vertices.Length; i++ )
		{
			_uv[ i ] = _vertices[ i ];
		}

		Mesh mesh = new Mesh();
		mesh.name = "CircleCollider2DMesh";

		mesh.vertices = _vertices;
		mesh.triangles = _triangles;
		mesh.uv = _uv;

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		return mesh;
	}
}
