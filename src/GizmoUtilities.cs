/*
 * Draws editor gizmo shapes such as routes, paths, circles, hexagons, arcs, ellipses, pie slices,
 * rectangles, arrows, crosses and 2D collider outlines, using line segments or Gizmos meshes and
 * cubes. The curved shapes share one approach: a span of degrees is split into segments, and each
 * step's point is joined to the previous one. The circle and hexagon helpers all pass through to
 * DrawGizmoArc. Only DrawRoute and the Vector3 DrawPath put back the Gizmos.color they found. Most
 * other methods set the color and leave it set, while DrawCircleSlice, DrawCircleCastAll and the
 * color-less DrawRectFromTransformScale draw in whatever color is current.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GizmoUtilities {
   /// <summary>
   /// Joins consecutive waypoints and then the last back to the first, so the route is always drawn
   /// as a closed loop.
   /// </summary>
   public static void DrawRoute(List<Transform> waypoints, float screenSpaceSize, Color color) {
      Color originalColor = Gizmos.color;
      Gizmos.color = color;
      // An empty list draws nothing; a single waypoint draws a zero-length closing line.
      for (int i = 1; i < waypoints.Count; i++) {
         Gizmos.DrawLine(waypoints[i - 1].position, waypoints[i].position);
      }
      if (waypoints.Count > 0) {
         Gizmos.DrawLine(waypoints[waypoints.Count - 1].position, waypoints[0].position);
      }
      Gizmos.color = originalColor;
   }

   /// <summary>
   /// Draws one segment and restores the previous Gizmos.color, unlike the Vector2[] overload
   /// further down, which leaves its color set.
   /// </summary>
   public static void DrawPath(Vector3 origin, Vector3 target, Color color) {
      Color originalColor = Gizmos.color;
      Gizmos.color = color;
      Gizmos.DrawLine(origin, target);
      Gizmos.color = originalColor;
   }

   public static void DrawHexFromFullHeight(Vector3 center, float height, Color color) {
      // 0.57735026 is 1/sqrt(3). A hexagon with flat top and bottom is sqrt(3) times its corner
      // radius tall, so a height of 1.732 gives a radius of about 1.
      DrawHexFromRadius(center, height * 0.57735026f, color);
   }

   public static void DrawHexFromRadius(Vector3 center, float radius, Color color) {
      // Six 60-degree steps starting at 0 degrees put two corners on the local X axis in the XY
      // plane, which leaves the top and bottom edges flat.
      DrawCircle(center, radius, color, 60f, 0f);
   }

   public static void DrawCircle(Vector3 center, float radius, Color color) {
      DrawGizmoArc(center, 0f, 360f, color, radius, radius);
   }

   /// <summary>
   /// The offset shifts both ends of the 360-degree sweep, which rotates where the corners fall
   /// when degreesForSegment is large, as with the hexagon.
   /// </summary>
   public static void DrawCircle(Vector3 center, float radius, Color color, float degreesForSegment, float angleOffset) {
      DrawGizmoArc(center, 0f + angleOffset, 360f + angleOffset, color, radius, radius, degreesForSegment);
   }

   /// <summary>
   /// Outlines a pie slice in the plane of transform.right and transform.up, with angles in degrees
   /// measured from right toward up, in the current Gizmos.color. Two polylines start at the
   /// center, so their first lines are the radii to the two bounds, and they then step along the
   /// rim until they meet at the middle angle.
   /// </summary>
   public static void DrawCircleSlice(Transform transform, float radius, Vector2 minMaxAngle, float maxAnglePerSegment = 15f) {
      Vector3 circleCenter = transform.position;
      // At least one segment is used, so a span smaller than maxAnglePerSegment still draws.
      int segments = Mathf.Max(1, Mathf.FloorToInt((minMaxAngle.y - minMaxAngle.x) / maxAnglePerSegment));

      Vector3 newPoint1 = transform.position;
      Vector3 newPoint2 = transform.position;

      // With minMaxAngle (0, 90) and maxAnglePerSegment 15, segments is 6. At i = 6 angle1 is 90
      // and angle2 is 0, and at i = 0 both are 45, so each side draws one radius and six rim
      // lines.
      for (int i = segments; i >= 0; --i) {
         // Each arc runs from its bound to the middle of the span, so together they cover x to y.
         float angle1 = Mathf.Lerp(minMaxAngle.x, minMaxAngle.y, 0.5f + 0.5f * i / segments) * Mathf.Deg2Rad;
         float angle2 = Mathf.Lerp(minMaxAngle.x, minMaxAngle.y, 0.5f - 0.5f * i / segments) * Mathf.Deg2Rad;
         Vector3 offset = transform.right * radius * Mathf.Cos(angle1);
         Vector3 offset2 = transform.up * radius * Mathf.Sin(angle1);
         Vector3 outerPoint = circleCenter + offset + offset2;
         Gizmos.DrawLine(newPoint1, outerPoint);
         newPoint1 = outerPoint;

         offset = transform.right * radius * Mathf.Cos(angle2);
         offset2 = transform.up * radius * Mathf.Sin(angle2);
         outerPoint = circleCenter + offset + offset2;
         Gizmos.DrawLine(newPoint2, outerPoint);
         newPoint2 = outerPoint;
      }
   }

   /// <summary>
   /// Draws the same slice as the Transform overload. The plane comes from rotation applied to
   /// world right and up, and the center from position.
   /// </summary>
   public static void DrawCircleSlice(Vector3 position, Quaternion rotation, float radius, Vector2 minMaxAngle, float maxAnglePerSegment = 15) {
      Vector3 circleCenter = position;
      int   segments   = Mathf.Max(1, Mathf.FloorToInt((minMaxAngle.y - minMaxAngle.x) / maxAnglePerSegment));

      Vector3 newPoint1 = position;
      Vector3 newPoint2 = position;

      for (int i = segments; i >= 0; --i) {
         float   angle1  = Mathf.Lerp(minMaxAngle.x, minMaxAngle.y, 0.5f + 0.5f * i / segments) * Mathf.Deg2Rad;
         float   angle2  = Mathf.Lerp(minMaxAngle.x, minMaxAngle.y, 0.5f - 0.5f * i / segments) * Mathf.Deg2Rad;
         Vector3 offset  = rotation * Vector3.right * radius * Mathf.Cos(        angle1);
         Vector3 offset2 = rotation * Vector3.up    * radius * Mathf.Sin(        angle1);
         Vector3 outerPoint = circleCenter + offset + offset2;
         Gizmos.DrawLine(newPoint1, outerPoint);
         newPoint1 = outerPoint;

         offset = rotation * Vector3.right * radius * Mathf.Cos(        angle2);
         offset2 = rotation * Vector3.up    * radius * Mathf.Sin(        angle2);
         outerPoint = circleCenter + offset + offset2;
         Gizmos.DrawLine(newPoint2, outerPoint);
         newPoint2 = outerPoint;
      }
   }

   /// <summary>
   /// Outlines the area swept by a circle of the given radius moved distance along transform.right.
   /// Wire spheres mark the start and end, and two lines offset by radius along transform.up join
   /// them, all in the current Gizmos.color.
   /// </summary>
   public static void DrawCircleCastAll(Transform transform, float radius, float distance) {
      Vector3 from = transform.position;
      Vector3 direction = transform.right;
      Vector3 up = transform.up;

      Gizmos.DrawWireSphere(from, radius);
      Gizmos.DrawWireSphere(from + direction * distance, radius);

      Vector3 line1Start = from + up * radius;
      Vector3 line1End = from + direction * distance + up * radius;

      Vector3 line2Start = from - up * radius;
      Vector3 line2End = from + direction * distance - up * radius;

      Gizmos.DrawLine(line1Start, line1End);
      Gizmos.DrawLine(line2Start, line2End);
   }
   
   /// <summary>
   /// Draws a solid box at the transform position, sized by localScale x and y with the given
   /// thickness in z, in the current Gizmos.color. localScale leaves out parent scale, and the
   /// transform's rotation is not passed to DrawCube.
   /// </summary>
   public static void DrawRectFromTransformScale(this Transform transform, float thickness = 0.1f) {
      float   width  = transform.localScale.x;
      float   height = transform.localScale.y;
      Vector3 center = transform.position;
      Gizmos.DrawCube(center, new Vector3(width, height, thickness));
   }
   
   /// <summary>
   /// Draws the same box as the overload above, but sets Gizmos.color to color and leaves it set
   /// afterward.
   /// </summary>
   public static void DrawRectFromTransformScale(this Transform transform, Color color, float thickness = 0.1f) {
      float   width  = transform.localScale.x;
      float   height = transform.localScale.y;
      Vector3 center = transform.position;
      Gizmos.color = color;
      Gizmos.DrawCube(center, new Vector3(width, height, thickness));
   }

   /// <summary>
   /// Each supported type draws the caller's mesh with the collider transform's position, rotation
   /// and local scale. A circle is the exception and is drawn at unit scale. Any other collider
   /// type only logs an error.
   /// </summary>
   public static void DrawCollider2D(this Collider2D collider, Color color, Mesh mesh) {
      if (collider is PolygonCollider2D) {
         Gizmos.color = color;
         Gizmos.DrawMesh(mesh, collider.transform.position, collider.transform.rotation, collider.transform.localScale);
      } else if (collider is EdgeCollider2D) {
         Gizmos.color = color;
         Gizmos.DrawMesh(mesh, collider.transform.position, collider.transform.rotation, collider.transform.localScale);
      } else if (collider is BoxCollider2D) {
         Gizmos.color = color;
         Gizmos.DrawMesh(mesh, collider.transform.position, collider.transform.rotation, collider.transform.localScale);
      } else if (collider is CircleCollider2D) {
         Gizmos.color = color;
         Gizmos.DrawMesh(mesh, collider.transform.position, collider.transform.rotation, Vector3.one);
      } else {
         Debug.LogError("Unsupported collider type " + collider.GetType(), collider.gameObject);
      }
   }

   /// <summary>
   /// The shaft is length times the magnitude of direction. The two head lines are built in the XY
   /// plane from direction.x and direction.y, so a z component moves only the shaft's end.
   /// </summary>
   public static void DrawArrow(Vector3 position, Vector3 direction, Color color, float length = 1f, float backLength = 0.2f, float backAngle = 30f) {
      Gizmos.color = color;

      Vector3 end = position + direction * length;
      Gizmos.DrawLine(position, end);

      float forwardAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

      // Each head line points back along the shaft, turned by backAngle. For direction (1, 0),
      // forwardAngle is 0, so with backAngle 30 the lines point at 210 and 150 degrees.
      float angle2 = forwardAngle + 180f + backAngle;
      angle2 *= Mathf.Deg2Rad;
      Vector3 direction2 = new Vector3(Mathf.Cos(angle2), Mathf.Sin(angle2), 0f);

      float angle3 = forwardAngle + 180f - backAngle;
      angle3 *= Mathf.Deg2Rad;
      Vector3 direction3 = new Vector3(Mathf.Cos(angle3), Mathf.Sin(angle3), 0f);

      Gizmos.DrawLine(end, end + direction2 * backLength);
      Gizmos.DrawLine(end, end + direction3 * backLength);
   }

   /// <summary>
   /// Steps from startAngle to endAngle around the Z axis by rotating the local right vector. The
   /// radius moves linearly from startRadius to endRadius, so unequal radii give a spiral. Each
   /// step draws from the previous point to the new one.
   /// </summary>
   public static void DrawGizmoArc(Vector3 center, float startAngle, float endAngle, Color color, float startRadius = 1f, float endRadius = 1f, float degreesForSegment = 8f) {
      Gizmos.color = color;
      // Rounding up keeps each step at or under degreesForSegment: 360 degrees at 8 gives 45
      // segments, and at 60 gives 6. Equal angles give 0 segments and draw nothing. Abs lets
      // endAngle be below startAngle, with steps then running toward decreasing angles.
      int segments = Mathf.CeilToInt(Mathf.Abs(endAngle - startAngle) / degreesForSegment);
      float prevAngle = startAngle;
      float prevRadius = startRadius;
      for (int i = 1; i <= segments; ++i) {
         float angle = startAngle + (endAngle - startAngle) * ((float)i / segments);
         float radius = Mathf.Lerp(startRadius, endRadius, (float)i / segments);

         Vector3 point = center + Quaternion.Euler(0f, 0f, prevAngle) * Vector3.right * prevRadius;
         Vector3 point2 = center + Quaternion.Euler(0f, 0f, angle) * Vector3.right * radius;

         Gizmos.DrawLine(point, point2);

         prevAngle = angle;
         prevRadius = radius;
      }
   }

   /// <summary>
   /// Draws a full 360-degree ellipse with radius.x along world X and radius.y along world Y, using
   /// DrawArcElypsis's default 8-degree steps.
   /// </summary>
   public static void DrawElypsis(Vector3 center, Vector2 radius, Color color) {
      DrawArcElypsis(center, 0f, 360f, color, radius.x, radius.y);
   }

   /// <summary>
   /// Uses the same stepping as DrawGizmoArc. Each angle's direction from
   /// AngleDegreesToNormalizedVector2 has its x scaled by radiusX and its y by radiusY, which
   /// stretches the arc into an ellipse in the XY plane.
   /// </summary>
   public static void DrawArcElypsis(Vector3 center, float startAngle, float endAngle, Color color, float radiusX = 1f, float radiusY = 1f, float degreesForSegment = 8f) {
      Gizmos.color = color;
      int segments = Mathf.CeilToInt(Mathf.Abs(endAngle - startAngle) / degreesForSegment);
      float prevAngle = startAngle;
      for (int i = 1; i <= segments; ++i) {
         float angle = startAngle + (endAngle - startAngle) * ((float)i / segments);

         Vector2 direction = prevAngle.AngleDegreesToNormalizedVector2();
         Vector2 direction2 = angle.AngleDegreesToNormalizedVector2();

         Vector3 point = center + direction.x * radiusX * Vector3.right + direction.y * radiusY * Vector3.up;
         Vector3 point2 = center + direction2.x * radiusX * Vector3.right + direction2.y * radiusY * Vector3.up;

         Gizmos.DrawLine(point, point2);

         prevAngle = angle;
      }
   }

   /// <summary>
   /// Fills an arc band by drawing radial lines from startRadius to endRadius at the step angles
   /// between startAngle and endAngle, rather than lines along the rim.
   /// </summary>
   public static void DrawArcFill(Vector3 center, float startAngle, float endAngle, Color color, float startRadius = 1f, float endRadius = 1f, float degreesForSegment = 8f) {
      Gizmos.color = color;
      int segments = Mathf.CeilToInt(Mathf.Abs(endAngle - startAngle) / degreesForSegment);
      // Returning on a zero span also keeps the loop from dividing by zero segments.
      if (segments <= 0) return;
      float prevAngle = startAngle;
      // Each line is drawn at prevAngle, which lags the computed angle by one step, so the loop
      // runs to segments + 1 to place the last line at endAngle.
      for (int i = 0; i <= segments + 1; ++i) {
         float angle = startAngle + (endAngle - startAngle) * ((float)i / segments);

         Vector3 point = center + Quaternion.Euler(0f, 0f, prevAngle) * Vector3.right * startRadius;
         Vector3 point2 = center + Quaternion.Euler(0f, 0f, prevAngle) * Vector3.right * endRadius;

         Gizmos.DrawLine(point, point2);

         prevAngle = angle;
      }
   }

   /// <summary>
   /// angle is in degrees. alongAxis and acrossAxis are the half-extents turned by angle and by
   /// angle + 90, and the corners are center plus or minus each, joined in order around the
   /// rectangle at z = 0.
   /// </summary>
   public static void DrawRectAtAngle(Vector2 center, Vector2 halfSize, Color color, float angle = 0f) {
      Vector2 alongAxis  = halfSize.x * angle.AngleDegreesToNormalizedVector2();
      Vector2 acrossAxis = halfSize.y * (angle + 90f).AngleDegreesToNormalizedVector2();
      Gizmos.color = color;
      Gizmos.DrawLine(center + alongAxis + acrossAxis, center - alongAxis + acrossAxis);
      Gizmos.DrawLine(center - alongAxis + acrossAxis, center - alongAxis - acrossAxis);
      Gizmos.DrawLine(center - alongAxis - acrossAxis, center + alongAxis - acrossAxis);
      Gizmos.DrawLine(center + alongAxis - acrossAxis, center + alongAxis + acrossAxis);
   }

   /// <summary>
   /// Draws an axis-aligned rectangle at z = 0. Two edges leave the min corner and two leave the
   /// max corner, which gives all four sides.
   /// </summary>
   public static void DrawRect(Vector2 min, Vector2 max, Color color) {
      Gizmos.color = color;
      Gizmos.DrawLine(new Vector3(min.x, min.y), new Vector3(min.x, max.y));
      Gizmos.DrawLine(new Vector3(min.x, min.y), new Vector3(max.x, min.y));
      Gizmos.DrawLine(new Vector3(max.x, max.y), new Vector3(min.x, max.y));
      Gizmos.DrawLine(new Vector3(max.x, max.y), new Vector3(max.x, min.y));
   }

   /// <summary>
   /// Each arm reaches length from position, so the cross spans 2 * length on each axis.
   /// </summary>
   public static void DrawPlus(Vector2 position, float length, Color color) {
      Gizmos.color = color;
      Gizmos.DrawLine(position - Vector2.up * length, position + Vector2.up * length);
      Gizmos.DrawLine(position - Vector2.right * length, position + Vector2.right * length);
   }

   public static void DrawX(Vector2 position, float length, Color color) {
      Gizmos.color = color;
      // Scaling (1, 1) by sqrt(2)/2 * length keeps each arm's reach equal to length, as in
      // DrawPlus. For example, length 1 gives 0.707 per axis and a half-diagonal of 1.
      float perAxisLength = Mathf.Sqrt(2f) * 0.5f * length;
      Vector2 diagonalUpLeft = perAxisLength * new Vector2(-1f, 1f);
      Vector2 diagonalUpRight = perAxisLength * Vector2.one;
      Gizmos.DrawLine(position - diagonalUpRight, position + diagonalUpRight);
      Gizmos.DrawLine(position - diagonalUpLeft, position + diagonalUpLeft);
   }

   /// <summary>
   /// Unlike DrawRectAtAngle, this angle goes straight into Cos and Sin, so it is in radians. The
   /// axis and its perpendicular form the two arms, each reaching length on either side of
   /// position.
   /// </summary>
   public static void DrawPlus(Vector2 position, float length, Color color, float angle) {
      Vector2 axis = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
      Vector2 perpendicular = new Vector2(-axis.y, axis.x);
      Gizmos.color = color;
      Gizmos.DrawLine(position - perpendicular * length, position + perpendicular * length);
      Gizmos.DrawLine(position - axis * length, position + axis * length);
   }

   /// <summary>
   /// Draws the points in order at z = 0. When loop is true, a final line closes the shape from the
   /// last point back to the first.
   /// </summary>
   public static void DrawPath(Vector2[] path, Color color, bool loop = true) {
      Gizmos.color = color;
      for (int i = 1; i < path.Length; i++) {
         Gizmos.DrawLine(path[i - 1], path[i]);
      }

      if (loop) {
         Gizmos.DrawLine(path[path.Length - 1], path[0]);
      }
   }

   /// <summary>
   /// Converts each of the collider's paths from local to world space in the returned array, then
   /// draws it as a closed loop. Storing each world point back into the Vector2 array drops its z.
   /// </summary>
   public static void DrawPolygonCollider(PolygonCollider2D collider, Color color) {
      Gizmos.color = color;
      for (int i = 0; i < collider.pathCount; i++) {
         Vector2[] path = collider.GetPath(i);
         for (int j = 0; j < path.Length; j++) {
            path[j] = collider.transform.TransformPoint(path[j]);
         }

         GizmoUtilities.DrawPath(path, color);
      }
   }
}
