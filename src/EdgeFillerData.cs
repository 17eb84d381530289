/*
 * Serializable record of one edge filler placement: two line endpoints, two marker points and
 * their indices, with a gizmo routine that draws them.
 */
using System;
using UnityEngine;

[Serializable]
public class EdgeFillerData
{
    public Vector2 Line1Pos;
    public Vector2 Line2Pos;
    public float RectAngle;
    
    public int EdgeFillerSituationIndex;

    public Vector2 CenterPos;
    public Vector2 Marker1Pos;
    public Vector2 Marker2Pos;
    public float MarkerDistance;

    public int  EdgeFillerIndex;
    
    public void CustomDrawGizmos()
    {
        // The rectangle is centred between the line ends, with half-extents of half the line
        // length by half MaxCorridorLengthX, and is rotated by RectAngle; green lines then join
        // each line end to its marker.
        GizmoUtilities.DrawRectAtAngle((Line1Pos + Line2Pos) * 0.5f, new Vector2((Line1Pos - Line2Pos).magnitude * 0.5f, GalaxyHexDataManager.Instance.MaxCorridorLengthX * 0.5f), Color.red, RectAngle);

        Gizmos.color = Color.white;
        Gizmos.DrawLine(Line1Pos, Line2Pos);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(Marker1Pos, Marker2Pos);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(Line1Pos, Marker1Pos);
        Gizmos.DrawLine(Line2Pos, Marker2Pos);
    }
}
