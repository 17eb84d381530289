/*
 * Replaces the object's PolygonCollider2D with a freshly added one and, when UseMinDistance is
 * set, thins path 0 by dropping points too close to the last kept point.
 */
using System.Collections.Generic;

using UnityEngine;

public class ColliderRebuild : MonoBehaviour
{
    public bool UseMinDistance = true;
    public float MinDistance = 0.5f;

    [ContextMenu( "Rebuild" )]
    public void Rebuild()
    {
        // Destroy collider first
        PolygonCollider2D oldPolygonCollider2D = GetComponent<PolygonCollider2D>();

        if( oldPolygonCollider2D != null )
        {
            if( Application.isPlaying == true )
            {
                // In play mode Destroy is deferred to the end of the frame, so the old collider
                // still exists while the new one is added.
                Destroy( oldPolygonCollider2D );
            }
            else
            {
                DestroyImmediate( oldPolygonCollider2D );
            }
        }

        // Rebuild collider
        PolygonCollider2D newPolygonCollider2D = gameObject.AddComponent<PolygonCollider2D>();

        if( UseMinDistance == true )
        {
            // Current path
            Vector2[] path = newPolygonCollider2D.GetPath( 0 );

            // Guard clause
            if( path.Length == 0 )
            {
                return;
            }

            List<int> lastIndexPointIndex = new List<int>();
            lastIndexPointIndex.Add( 0 );
            Vector2 lastPoint = path[0];

            // Find index list
            for( int i = 1; i < path.Length - 1; ++i )
            {
                Vector2 point = path[i];

                // Compares squared length with MinDistance unsquared, so the default 0.5 keeps a
                // point only when it lies more than about 0.71 units from the last kept one.
                if( ( point - lastPoint ).sqrMagnitude > MinDistance )
                {
                    lastIndexPointIndex.Add( i );
                    lastPoint = point;
                }
            }

            // The first and last points are always kept; a one-point path becomes two copies of
            // that point.
            lastIndexPointIndex.Add( path.Length - 1 );

            // Configure new path
            Vector2[] newPath = new Vector2[lastIndexPointIndex.Count];

            for( int i = 0; i < newPath.Length; ++i )
            {
                newPath[i] = path[lastIndexPointIndex[i]];
            }

            // Set new path
            newPolygonCollider2D.SetPath( 0 , newPath );
        }
    }
}
