/*
 * Multiplies every point of the collider's first path by Scale when run from the context menu. For
 * example, Scale 2 moves (1, 0.5) to (2, 1). Running it again compounds the scale.
 */
using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
public class PolygonColliderScale : MonoBehaviour
{
    public PolygonCollider2D MyPolygonCollider;
    public float Scale = 1f;


    private void Reset()
    {
        MyPolygonCollider = GetComponent<PolygonCollider2D>();
    }

    [ContextMenu("Apply Scale")]
    public void ApplyScale()
    {
        if(MyPolygonCollider)
        {
            // Only path 0 is scaled; any other paths keep their points.
            Vector2[] points = MyPolygonCollider.GetPath(0);

            for (int i = 0; i < points.Length; ++i)
            {
                points[i] *= Scale;
            }

            MyPolygonCollider.SetPath(0, points);
        }

        Debug.Log("Scale " + Scale + " applied") ;
    }
}
