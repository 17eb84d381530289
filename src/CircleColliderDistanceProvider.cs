/*
 * Reports a point's distance from the object's position in units of the scaled collider radius,
 * passed through the optional curve.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class CircleColliderDistanceProvider : AbstractShapeDistanceProvider
{
    [Header("CircleColliderDistanceProvider")]
    public Transform MyTransform;
    public CircleCollider2D MyCollider;

    void Reset()
    {
        MyTransform = transform;
        MyCollider = GetComponent<CircleCollider2D>();
    }

    public override float GetDistanceTo(Vector3 position)
    {
        Vector2 colliderPosition = position - MyTransform.position;
        // Not clamped: radius 1 at scale 2 puts a point 3 away at 1.5.
        return GetValueByCurve(colliderPosition.magnitude / (MyCollider.radius * MyTransform.localScale.x));
    }
}
