/*
 * A hex cell of the galaxy grid holds links to its edges, vertices and neighbour cells, the
 * situation content generated for it, and its discovery state. UpdateDiscoverState walks one step
 * across NeighbourCells. Scene loading feeds situations in through
 * RegisterLoadedSceneSituationRuntimeData, where arrival order decides which one is central. The
 * gizmo methods draw arrows toward linked edges and vertices, and circles for situation radii,
 * looking up situation definitions by index in GalaxyProgressDataManager biome data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GalaxyHexCell : GalaxyHexCellBase
{
    [Header("Grid Data")] public List<GalaxyHexEdge> Edges       = new List<GalaxyHexEdge>();
    public                        List<GalaxyHexVertex> Vertices = new List<GalaxyHexVertex>();

    /// <summary>
    /// -1 means no central situation; DrawGizmosDecorators returns early for any negative value.
    /// </summary>
    [Header("Generation Data")] public int                              CentralSituationIndex = -1;
    public                             SituationGameplayContentType     ContentType;
    public                             List<CellDecoratorData>          DecoratorSituationData     = new List<CellDecoratorData>();
    public                             List<SituationRuntimeData>       DecoratorSituations        = new List<SituationRuntimeData>();
    public                             SituationRuntimeData             CentralSituation;
    public                             bool                             IsVisibleOnMinimap         = true;
    /// <summary>
    /// Read by UpdateDiscoverState; entering this cell promotes each listed cell by one discovery
    /// step.
    /// </summary>
    public                             List<GalaxyHexCell>              NeighbourCells             = new List<GalaxyHexCell>();

    [Header("Runtime")] public HexTileDiscoverStateType DiscoverState;
    public GalaxySector                                 MySector;
    /// <summary>
    /// Read by the CalculateFlags methods of GalaxyHexEdge and GalaxyHexVertex to make bordering
    /// edges impassable and to drop edge or vertex situations.
    /// </summary>
    public bool                                         IsEdgeVertexDisabled;

    /// <summary>
    /// NonSerialized, so it is not kept with the serialized cell; when it is set, its
    /// IsVisibleOnMinimap overrides this cell's own flag in IsVisibleOnMinimapFinal.
    /// </summary>
    [NonSerialized] public CellDefinitionData CustomCellDefinitionData;

    /// <summary>
    /// Marks this cell Visited when the player enters and lifts each neighbour from Undiscovered to
    /// DiscoveredUnknown. A neighbour call passes false, so it never recurses further and never
    /// downgrades a Visited cell.
    /// </summary>
    public void UpdateDiscoverState(bool didPlayerEnter)
    {
        if (didPlayerEnter)
        {
            if (DiscoverState != HexTileDiscoverStateType.Visited)
            {
                DiscoverState = HexTileDiscoverStateType.Visited;
            }

            for (int i = 0; i < NeighbourCells.Count; i++)
            {
                NeighbourCells[i].UpdateDiscoverState(false);
            }
        }
        else
        {
            // Only Undiscovered is promoted, so a Visited or already discovered cell keeps its state
            // when a neighbour is entered.
            if (DiscoverState == HexTileDiscoverStateType.Undiscovered)
            {
                DiscoverState = HexTileDiscoverStateType.DiscoveredUnknown;
            }
        }
    }

    /// <summary>
    /// The first registered situation becomes CentralSituation and every later one is appended to
    /// DecoratorSituations, so the central one must be registered first.
    /// </summary>
    public override void RegisterLoadedSceneSituationRuntimeData(SituationRuntimeData data)
    {
        if (CentralSituation == null)
        {
            CentralSituation = data;
        }
        else
        {
            DecoratorSituations.Add(data);
        }
    }

    public override void DrawGizmos()
    {
        GizmoUtilities.DrawCircle(WorldPosition, 5f, Color.green);
    }

    /// <summary>
    /// Each arrow starts a quarter of the way from the cell to the edge and is half the span long;
    /// for a cell at 0 and an edge at 40 it covers 10 to 30.
    /// </summary>
    public void DrawGizmosEdgeConnection()
    {
        for (int i = 0; i < Edges.Count; i++)
        {
            var edge = Edges[i];
            var delta = edge.WorldPosition - WorldPosition;
            var normalizedDelta = (edge.WorldPosition + WorldPosition) * 0.5f;
            GizmoUtilities.DrawArrow(normalizedDelta - delta * 0.25f, delta.normalized, Color.green, delta.magnitude * 0.5f, 5f, 30f);
        }
    }

    public void DrawGizmosVertexConnection()
    {
        for (int i = 0; i < Vertices.Count; i++)
        {
            var vertex = Vertices[i];
            var delta = vertex.WorldPosition - WorldPosition;
            var normalizedDelta = (vertex.WorldPosition + WorldPosition) * 0.5f;
            GizmoUtilities.DrawArrow(normalizedDelta - delta * 0.25f, delta.normalized, Color.yellow, delta.magnitude * 0.5f, 5f, 30f);
        }
    }

    public void DrawGizmosDecorators()
    {
        if (CentralSituationIndex < 0)
        {
            return;
        }

        // A bad index into SituationDataList or a failing lookup is logged and drawing stops,
        // instead of throwing out of the gizmo pass.
        try
        {
            var biomeName = String.Empty;
            var centralSituation = GalaxyProgressDataManager.Instance.GetBiomeDataFromID(biomeName).SceneData.SituationDataList[CentralSituationIndex];
            GizmoUtilities.DrawCircle(WorldPosition, centralSituation.Radius, Color.cyan);

            GizmoUtilities.DrawCircle(WorldPosition, GalaxyHexDataManager.Instance.HexCellDecoratorOuterRadius, Color.white);
            for (int i = 0; i < DecoratorSituationData.Count; i++)
            {
                var decoratorData = DecoratorSituationData[i];
                var delta = (Vector3) decoratorData.Position - WorldPosition;
                GizmoUtilities.DrawArrow(WorldPosition, delta.normalized, Color.green, delta.magnitude, 0.2f, 30f);
                var situationData = GalaxyProgressDataManager.Instance.GetBiomeDataFromID(biomeName).SceneData.SituationDataList[decoratorData.DecoratorSituationIndex];
                // Only entries whose content type is Decorator get a radius circle; other entries
                // still get the arrow drawn above.
                if (situationData != null && situationData.ContentType == SituationContentType.Decorator)
                {
                    GizmoUtilities.DrawCircle((Vector3) decoratorData.Position, situationData.Radius, Color.green);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return;
        }
    }

    public bool IsVisibleOnMinimapFinal => CustomCellDefinitionData == null ? IsVisibleOnMinimap : CustomCellDefinitionData.IsVisibleOnMinimap;
}
