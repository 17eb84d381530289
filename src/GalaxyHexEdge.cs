/*
 * An edge sits between two hex cells and links to those cells and to its two end vertices.
 * CalculateCellIDs derives the two neighbour cell ids from the edge's own Id according to
 * TiltType. Once Cell1 and Cell2 are assigned, CalculateFlags decides passability and whether a
 * situation may spawn. Scene loading registers a corridor situation and filler situations, and
 * GetFillerSituationDataWithIndex looks up filler placement data.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalaxyHexEdge : GalaxyHexCellBase
{
    public Point2Int Cell1Id;
    public Point2Int Cell2Id;

    public GalaxyHexCell   Cell1;
    public GalaxyHexCell   Cell2;
    public GalaxyHexVertex Vertex1;
    public GalaxyHexVertex Vertex2;


    public bool HasTwoCells;

    [Header("Grid Data Edge")]
    public EdgeTiltType TiltType = EdgeTiltType.Horizontal;
    public int MissingCellIndex = -1;

    [Header("Generation Data")] 
    public bool         IsPassable = true;
    public int          CorridorSituationIndex = -1;
    public bool         AllowSituation = true;
    public SituationRuntimeData CorridorSituation;
    public List<EdgeFillerData> FillerSituationData = new List<EdgeFillerData>();
    public List<SituationRuntimeData> FillerSituations = new List<SituationRuntimeData>();

    /// <summary>
    /// Each cell coordinate is the edge coordinate offset by one and halved with integer division,
    /// which truncates toward zero; a Horizontal edge at (4, 3) yields cells (2, 1) and (2, 2).
    /// </summary>
    public void CalculateCellIDs()
    {
        if (TiltType == EdgeTiltType.TopLeft)
        {
            Cell1Id = new Point2Int((Id.X - 1) / 2, Id.Y / 2);
            Cell2Id = new Point2Int((Id.X + 1) / 2, Id.Y / 2);
        }
        else if (TiltType == EdgeTiltType.Horizontal)
        {
            Cell1Id = new Point2Int(Id.X / 2, (Id.Y - 1) / 2);
            Cell2Id = new Point2Int(Id.X / 2, (Id.Y + 1) / 2);
        }
        else if (TiltType == EdgeTiltType.TopRight)
        {
            Cell1Id = new Point2Int((Id.X - 1) / 2, (Id.Y + 1) / 2);
            Cell2Id = new Point2Int((Id.X + 1) / 2, (Id.Y - 1) / 2);
        }
    }

    /// <summary>
    /// Only ever clears IsPassable and AllowSituation and never sets them back to true, so they
    /// must start true for the result to reflect the current cells.
    /// </summary>
    public void CalculateFlags()
    {
        // Uses the bool conversion of UnityEngine.Object, so a destroyed cell counts as missing
        // just like null.
        HasTwoCells = Cell1 && Cell2;

        if (!HasTwoCells)
        {
            // 0 when Cell1 is missing, otherwise 1; an edge with a single cell is never passable.
            MissingCellIndex = (Cell1 == null ? 0 : 1);
            IsPassable = false;

            if (Cell1 == null)
            {
                if (Cell2.IsEdgeVertexDisabled)
                {
                    AllowSituation = false;
                }
            }
            else // Cell2 is null
            {
                if (Cell1.IsEdgeVertexDisabled)
                {
                    AllowSituation = false;
                }
            }
        }
        else if (Cell1.IsEdgeVertexDisabled && Cell2.IsEdgeVertexDisabled)
        {
            AllowSituation = false;
            IsPassable = false;
        }
        else if (Cell1.IsEdgeVertexDisabled || Cell2.IsEdgeVertexDisabled)
        {
            IsPassable = false;
        }
    }

    /// <summary>
    /// A linear search returns the first entry with a matching EdgeFillerIndex; on a miss it logs
    /// an error and returns a new blank instance that is not added to FillerSituationData.
    /// </summary>
    public EdgeFillerData GetFillerSituationDataWithIndex(int edgeFillerIndex)
    {
        for (int i = 0; i < FillerSituationData.Count; i++)
        {
            var fillerData = FillerSituationData[i];
            if (fillerData.EdgeFillerIndex == edgeFillerIndex)
            {
                return fillerData;
            }
        }
        Debug.LogError("Edge filler with index " + edgeFillerIndex + " not found on edge " + this.Id + ", returning blank");
        return new EdgeFillerData();
    }

    /// <summary>
    /// The first registration fills CorridorSituation and later ones go to FillerSituations, so the
    /// corridor must be registered first.
    /// </summary>
    public override void RegisterLoadedSceneSituationRuntimeData(SituationRuntimeData data)
    {
        if (CorridorSituation == null)
        {
            CorridorSituation = data;
        }
        else
        {
            FillerSituations.Add(data);
        }
    }

    public override void DrawGizmos()
    {
        GizmoUtilities.DrawCircle(WorldPosition, 1f, Color.yellow);
    }

    /// <summary>
    /// Arrows go from Cell1 toward the edge and from the edge toward Cell2, showing the Cell1 to
    /// Cell2 direction.
    /// </summary>
    public void DrawGizmosCellConnection()
    {
        if (Cell1 != null)
        {
            var delta = WorldPosition - Cell1.WorldPosition;
            var normalizedDelta1 = (WorldPosition + Cell1.WorldPosition) * 0.5f;
            GizmoUtilities.DrawArrow(normalizedDelta1 - delta * 0.25f, delta.normalized, Color.red, delta.magnitude * 0.5f, 5f, 30f);
        }

        if (Cell2 != null)
        {
            var delta = Cell2.WorldPosition - WorldPosition;
            var normalizedDelta2 = (WorldPosition + Cell2.WorldPosition) * 0.5f;
            GizmoUtilities.DrawArrow(normalizedDelta2 - delta * 0.25f, delta.normalized, Color.red, delta.magnitude * 0.5f, 5f, 30f);
        }
    }

    public void DrawGizmosVertexConnection()
    {
        if (Vertex1 != null)
        {
            var delta = WorldPosition - Vertex1.WorldPosition;
            var normalizedDelta = (WorldPosition + Vertex1.WorldPosition) * 0.5f;
            GizmoUtilities.DrawArrow(normalizedDelta - delta * 0.25f, delta.normalized, Color.cyan, delta.magnitude * 0.5f, 5f, 30f);
        }
        if (Vertex2 != null)
        {
            var delta = Vertex2.WorldPosition - WorldPosition;
            var normalizedDelta = (WorldPosition + Vertex2.WorldPosition) * 0.5f;
            GizmoUtilities.DrawArrow(normalizedDelta - delta * 0.25f, delta.normalized, Color.cyan, delta.magnitude * 0.5f, 5f, 30f);
        }
    }

    public enum EdgeTiltType
    {
        TopLeft,
        Horizontal,
        TopRight,
    }
}
