/*
 * Holds one galaxy sector's cells, arrive cell and flags, and computes a world-space bounding
 * rectangle around those cells. RecalculateBounds must be called after Cells changes so that
 * BoundsMin and BoundsMax match it. DrawGizmosCustom draws that rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalaxySector : MonoBehaviour
{
    public int ID;
    public GalaxyHexCell ArriveCell;
    public bool IsBossSector;

    private Transform _transform;

    [Header("Runtime")] public SectorDefinitionData CustomSectorDefinitionData;
    public List<GalaxyHexCell> Cells = new List<GalaxyHexCell>();
    public bool IsVisibleOnMinimap = true;

    public Vector2 BoundsMin = Vector2.zero;
    public Vector2 BoundsMax = Vector2.zero;

    /// <summary>
    /// Caches the component's transform on first access.
    /// </summary>
    public Transform Transform
    {
        get
        {
            if (_transform == null)
                _transform = transform;
            return _transform;
        }
    }

    public bool IsArriveCell(GalaxyHexCell cell)
    {
        return ArriveCell == cell;
    }

    public void DrawGizmosCustom()
    {
        GizmoUtilities.DrawRect(BoundsMin, BoundsMax, Color.cyan);
    }

    /// <summary>
    /// Picks the extreme cells by ID and converts them to world coordinates with
    /// CellToVertexPosition at fixed vertex indices. On equal X, minX keeps the lower Y and maxX
    /// keeps the higher Y; on equal Y, the first cell found is kept. With an empty Cells list, the
    /// four points keep their int.MaxValue and int.MinValue start values and are still converted.
    /// </summary>
    public void RecalculateBounds()
    {
        var minX = new Point2Int(int.MaxValue, int.MaxValue);
        var minY = new Point2Int(int.MaxValue, int.MaxValue);
        var maxX = new Point2Int(int.MinValue, int.MinValue);
        var maxY = new Point2Int(int.MinValue, int.MinValue);
        for (int i = 0; i < Cells.Count; i++)
        {
            var cell = Cells[i];
            var cellIdCopy = cell.Id;
            int cellIdX = cell.Id.X;
            if (cellIdX < minX.X)
            {
                minX = cellIdCopy;
            }
            else if (cellIdX == minX.X && cellIdCopy.Y < minX.Y)
            {
                minX = cellIdCopy;
            }
            if (cellIdX > maxX.X)
            {
                maxX = cellIdCopy;
            }
            else if (cellIdX == maxX.X && cellIdCopy.Y > maxX.Y)
            {
                maxX = cellIdCopy;
            }

            int cellIdY = cell.Id.Y;
            if (cellIdY < minY.Y)
            {
                minY = cellIdCopy;
            }
            if (cellIdY > maxY.Y)
            {
                maxY = cellIdCopy;
            }
        }

        float minXPos = CellUtilities.CellToVertexPosition(minX, 3).x;

        // The lower edge takes the smaller y of the two candidate cells' vertices, because either
        // cell's vertex may lie lower; the upper edge below does the same with the larger y.
        float minYPos = Mathf.Min(CellUtilities.CellToVertexPosition(minX, 4).y,
            CellUtilities.CellToVertexPosition(minY, 4).y);

        float maxXPos = CellUtilities.CellToVertexPosition(maxX, 0).x;

        float maxYPos = Mathf.Max(
            CellUtilities.CellToVertexPosition(maxX, 1).y,
            CellUtilities.CellToVertexPosition(maxY, 1).y);

        BoundsMin = new Vector2(minXPos, minYPos);
        BoundsMax = new Vector2(maxXPos, maxYPos);
    }
}
