/*
 * Offsets every point of every path of a PolygonCollider2D by Offset when Shift runs from the
 * component's context menu; each run adds the offset again.
 */
using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
public class ShiftPolygonColliderPoints : MonoBehaviour
{
    public PolygonCollider2D Collider;
    public Vector2 Offset = Vector2.zero;

    void Reset()
    {
        Collider = GetComponent<PolygonCollider2D>();
    }

    void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawArrow(this.transform.position, Offset, Color.green, 1, 0.2f, 30.0f);
    }

    [ContextMenu("Shift")]
    public void Shift()
    {
        for (int pathIndex = 0; pathIndex < Collider.pathCount; pathIndex++)
        {
            Vector2[] points = Collider.GetPath(pathIndex);
            for (int pointIndex = 0; pointIndex < points.Length; pointIndex++)
            {
                // Path points are in the collider's local space, so Offset is applied in local
                // units too.
                points[pointIndex] += Offset;
            }
            Collider.SetPath(pathIndex, points);
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
