/*
 * Measures how far a point lies from the box collider's centre line, as a fraction of the box's
 * scaled half height clamped to 0..1. The line passes through the collider centre along the
 * transform's right axis and spans the scaled width, and the gizmo draws that same segment. Reset
 * fills MyTransform and MyCollider.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class BoxColliderDistanceProvider : AbstractShapeDistanceProvider
{
    [Header("CircleColliderDistanceProvider")]
    public Transform MyTransform;
    public BoxCollider2D MyCollider;

    void Reset()
    {
        MyTransform = transform;
        MyCollider = GetComponent<BoxCollider2D>();
    }

    void OnDrawGizmosSelected()
    {
        if (MyCollider != null)
        {
            Vector3 points = MyTransform.TransformPoint(MyCollider.offset);
            Vector3 endPointA = points + MyTransform.right * MyTransform.lossyScale.x * MyCollider.size.x * 0.5f;
            // Mirroring endpoint A through the centre gives the opposite end of the segment.
            Vector3 endPointB = 2 * points - endPointA;

            Gizmos.color = Color.yellow;
            GizmoUtilities.DrawX(endPointB, 0.1f, Color.yellow);
            GizmoUtilities.DrawX(endPointA, 0.1f, Color.yellow);
            Gizmos.DrawLine(endPointB, endPointA);
        }
    }

    float PointToLineSegmentDistance(Vector2 a, Vector2 b, Vector2 p)
    {
        Vector2 ab = b - a;
        Vector2 ap = a - p;

        float projection = Vector2.Dot(ab, ap);
        // A positive dot means p lies behind a, so a is the nearest point; the next test catches p
        // beyond b, and otherwise the part of ap perpendicular to ab is measured.
        if (projection > 0)
        {
            return Mathf.Sqrt(Vector2.Dot(ap, ap));
        }

        Vector2 bp = p - b;
        if (Vector2.Dot(ab, bp) > 0)
        {
            return Mathf.Sqrt(Vector2.Dot(bp, bp));
        }

        Vector2 e = ap - ab * (projection / Vector2.Dot(ab, ab));
        return Mathf.Sqrt(Vector2.Dot(e, e));
    }

    public override float GetDistanceTo(Vector3 position)
    {
        Vector3 points = MyTransform.TransformPoint(MyCollider.offset);
        Vector3 endPointA = points + MyTransform.right * MyTransform.lossyScale.x * MyCollider.size.x * 0.5f;
        Vector3 endPointB = 2 * points - endPointA;

        float distance = MyTransform.lossyScale.y * MyCollider.size.y * 0.5f;
        // With a half height of 0.5, a point 0.25 from the segment yields 0.5, and anything 0.5 or
        // farther yields 1.
        return Mathf.Clamp01(PointToLineSegmentDistance(endPointB, endPointA, position) / distance);
    }
}
