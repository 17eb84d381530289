/*
 * Editor helper that draws the hex template for rings 0 through CellRings around Origin, offset by
 * this object's position, either always or only when selected.
 */
using UnityEngine;

public class GalaxyHexGizmoStandaloneDrawer : MonoBehaviour
{
    public int CellRings = 1;
    public Point2Int Origin = new Point2Int(0, 0);
    public bool DrawAlways = true;

    void OnDrawGizmos()
    {
        if (DrawAlways)
            DrawGizmos();
    }

    void OnDrawGizmosSelected()
    {
        DrawGizmos();
    }

    private void DrawGizmos()
    {
        for (int i = 0; i <= CellRings; i++)
        {
            foreach (var p in HexLibrary.GetRingCellIndices(Origin, i))
            {
                GalaxyHexDataManager.Instance.DrawGizmoHex(transform.position + p.GetPositionForCell());
            }
        }
    }

    [ContextMenu("Position To Hex Origin")]
    public void PositionToHexOrigin()
    {
        // Moves the object to the world centre of Origin as computed by GetPositionForCell.
        transform.position = Origin.GetPositionForCell();
    }
}
