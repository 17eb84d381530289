/*
 * Extension methods convert between world positions and hex grid ids by scaling HexLibrary's
 * normalized layout with distances read from GalaxyHexDataManager.Instance, so every result
 * follows that asset's current dimensions.
 */
using UnityEngine;

public static class CellUtilities
{
    public static Point2Int GetCellIDForPosition(this Vector2 v)
    {
        // Twice the edge corridor distance equals HexCellToCellCenterDistance (about 91.0 with the
        // defaults 41 and 20), which is the same scale GetPositionForCell multiplies by.
        float side = 2f * GalaxyHexDataManager.Instance.HexCellEdgeCorridorCenterDistance;
        return HexLibrary.GetCellIDForPosition(v / side);
    }

    public static Point2Int GetCellIDForPosition(this Vector3 v)
    {
        // The z component is dropped, so the grid lies in the XY plane.
        return GetCellIDForPosition(new Vector2(v.x, v.y));
    }

    public static Vector3 GetPositionForCell(this Point2Int p)
    {
        return GalaxyHexDataManager.Instance.HexCellToCellCenterDistance * HexLibrary.GetPositionForTileUniformNormalized(p);
    }

    public static Vector3 GetPositionForEdge(this Point2Int p)
    {
        return GalaxyHexDataManager.Instance.HexCellEdgeCorridorCenterDistance * HexLibrary.GetPositionForTileUniformNormalized(p);
    }

    public static Vector3 CellToVertexPosition(this Point2Int cellId, int index)
    {
        return cellId.GetPositionForCell() + GalaxyHexDataManager.Instance.HexCellVertexDistance * (Vector3) HexLibrary.VertexOffsets[index];
    }
}
