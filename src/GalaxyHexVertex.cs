/*
 * A vertex is where up to three cells and three edges meet, with links to each and an optional
 * vertex situation. After the links are set, CalculateFlags records which edge is missing and
 * treats an edge blocked by its neighbour cells as missing too. It turns situations off once a
 * second edge is lost. RegisterLoadedSceneSituationRuntimeData keeps only the latest situation.
 */
using UnityEngine;

[System.Serializable]
public class GalaxyHexVertex : GalaxyHexCellBase
{
    public Point2Int   Cell1Id;
    public Point2Int   Cell2Id;
    public Point2Int   Cell3Id;

    public GalaxyHexCell Cell1;
    public GalaxyHexCell Cell2;
    public GalaxyHexCell Cell3;

    public Point2Int   Edge1Id;
    public Point2Int   Edge2Id;
    public Point2Int   Edge3Id;

    public GalaxyHexEdge Edge1;
    public GalaxyHexEdge Edge2;
    public GalaxyHexEdge Edge3;

    [Header("Grid Data Vertex")]
    public bool Is0Degrees = true;
    /// <summary>
    /// -1 means all three edges count as present; CalculateFlags only writes it and never resets
    /// it, so it must start at -1.
    /// </summary>
    public int MissingEdgeIndex  = -1;
    public bool HasThreeEdges;
    public bool HasThreeCells;

    [Header("Generation Data")] 
    public int VertexSituationIndex = -1;
    public bool AllowSituation = true;
    public SituationRuntimeData VertexSituation;
    
    public void CalculateFlags()
    {
        // The bool conversion of UnityEngine.Object treats destroyed edges as null; when several
        // are missing, only the first missing index is recorded.
        HasThreeEdges = Edge1 && Edge2 && Edge3;

        if (!HasThreeEdges)
        {
            if (Edge1 == null)
            {
                MissingEdgeIndex = 0;
            }
            else if (Edge2 == null)
            {
                MissingEdgeIndex = 1;
            }
            else
            {
                MissingEdgeIndex = 2;
            }
        }

        HasThreeCells = Cell1 && Cell2 && Cell3;

        // An edge blocked by its cells counts as the missing one if none is missing yet; otherwise
        // it is a second loss, situations are disabled, and the later checks are skipped. For
        // example, Edge2 blocked with all edges present gives MissingEdgeIndex 1, and a blocked
        // Edge3 then clears AllowSituation.
        if (AllowSituation && IsEdgeDisabledByNeighbourCells(Edge1))
        {
            if (MissingEdgeIndex == -1)
            {
                MissingEdgeIndex = 0;
                HasThreeCells = false;
                HasThreeEdges = false;
            }
            else
            {
                AllowSituation = false;
            }
        }
        
        if (AllowSituation && IsEdgeDisabledByNeighbourCells(Edge2))
        {
            if (MissingEdgeIndex == -1)
            {
                MissingEdgeIndex = 1;
                HasThreeCells = false;
                HasThreeEdges = false;
            }
            else
            {
                AllowSituation = false;
            }
        }
        
        if (AllowSituation && IsEdgeDisabledByNeighbourCells(Edge3))
        {
            if (MissingEdgeIndex == -1)
            {
                MissingEdgeIndex = 2;
                HasThreeCells = false;
                HasThreeEdges = false;
            }
            else
            {
                AllowSituation = false;
            }
        }
    }

    /// <summary>
    /// True when the edge's only cell is disabled or both its cells are disabled, the same cases in
    /// which GalaxyHexEdge.CalculateFlags clears AllowSituation; a null edge, a cell-less edge, or
    /// one disabled cell beside an enabled one gives false.
    /// </summary>
    private bool IsEdgeDisabledByNeighbourCells(GalaxyHexEdge edge)
    {
        if (edge == null)
        {
            return false;
        }

        if (edge.Cell1 == null && edge.Cell2 == null)
        {
            return false;
        }
        
        if (edge.Cell1 == null && edge.Cell2.IsEdgeVertexDisabled)
        {
            return true;
        }
        
        if (edge.Cell2 == null && edge.Cell1.IsEdgeVertexDisabled)
        {
            return true;
        }
        
        if (edge.Cell1 != null && edge.Cell1.IsEdgeVertexDisabled && edge.Cell2 != null && edge.Cell2.IsEdgeVertexDisabled)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Each call overwrites the previous situation.
    /// </summary>
    public override void RegisterLoadedSceneSituationRuntimeData(SituationRuntimeData data)
    {
        VertexSituation = data;
    }

    public override void DrawGizmos()
    {
        GizmoUtilities.DrawCircle(WorldPosition, 2f, Color.red);
    }

    private void DrawEdgeConnection(GalaxyHexEdge e)
    {
        var delta = e.WorldPosition - WorldPosition;
        var normalizedDelta = (e.WorldPosition + WorldPosition) * 0.5f;
        GizmoUtilities.DrawArrow(normalizedDelta - delta * 0.25f, delta.normalized, Color.white, delta.magnitude * 0.5f, 5f, 30f);
    }

    public void DrawGizmosEdgeConnection()
    {
        if (Edge1 != null)
        {
            DrawEdgeConnection(Edge1);
        }

        if (Edge2 != null)
        {
            DrawEdgeConnection(Edge2); 
        }

        if (Edge3 != null)
        {
            DrawEdgeConnection(Edge3);
        }
    }
}
