using UnityEngine;

public static class GeometryUtilities
{
	/// <summary>
	/// Returns where a ray starting inside the rect leaves it. If the origin lies outside the rect,
	/// it logs and returns Vector2.zero.
	/// </summary>
	public static Vector2 Intersect( this Rect rect, Ray2D ray)
	{
		if( ! rect.Contains( ray.origin))
		{
			Debug.Log( "" + rect + " " + ray.origin);
			return Vector2.zero;
		}
		if( ray.direction.x != 0f)
		{
			float xScalar = (rect.xMax - ray.origin.x) / ray.direction.x;
			if( xScalar < 0f)
				xScalar = (rect.xMin - ray.origin.x) / ray.direction.x;
			if( ray.direction.y != 0f)
			{
				float yScalar = (rect.yMax - ray.origin.y) / ray.direction.y;
				if( yScalar < 0f)
					yScalar = (rect.yMin - ray.origin.y) / ray.direction.y;
				// Of the two candidate edges, the one reached first along the ray wins.
				if( Mathf.Abs( xScalar) > Mathf.Abs( yScalar))
					return ray.origin + ray.direction * yScalar;
			}
			return ray.origin + ray.direction * xScalar;
		}
		else
		{
			//vertical line
			ray.origin = new Vector2( ray.origin.x, ray.direction.y < 0f ? rect.yMin : rect.yMax);
			return ray.origin;
		}
	}
	
	/// <summary>
	/// Returns the point on line L nearest to p.
	/// 	a - start position of line L,
	/// 	b - end position of line L,
	/// 	p - point we are projecting.
	/// </summary>
	public static Vector2 NearestPointOnLineV2( Vector2 a, Vector2 b, Vector2 p)
	{
        return NearestPointOnLine( a, b - a, p);
	}
	
	/// <summary>
	/// Projects pnt onto the infinite line through linePnt, so the result can fall outside any
	/// segment. lineDir must not be zero.
	/// </summary>
	public static Vector3 NearestPointOnLine( Vector3 linePnt, Vector3 lineDir, Vector3 pnt)
	{
		lineDir.Normalize();
		var v = pnt - linePnt;
         var d = Vector3.Dot( v, lineDir);
         return linePnt + lineDir * d;
	}
}
